using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace framework_business
{
    /// <summary>
    /// Writes a surface's own control, ~/controls/surface/&lt;surface name&gt;.ascx: the surface
    /// template (the Patients module's control) with the markup of every active field of the surface
    /// in place of the template's markers. The code of controls_surface_surface only looks the
    /// field controls up by ID (FindControl), so the IDs and control types here are the ones it
    /// looks for: the input by surfaceFieldName in the form, "lblv" + name in the view, "lbl" + name
    /// in the grid rows, "lblC_" + column + name in the compare view, and so on.
    /// </summary>
    public static class surfaceHandler
    {
        #region Markers

        // Markers of the template (HTML comments, so the template itself is valid markup).
        private const string markRegister = "<!--REGISTER-->";  // Register directives of module controls
        private const string markGrid = "<!--GRID-->";          // the grid repeater(s), in pnlSurfaceGrid
        private const string markCompare = "<!--COMPARE-->";    // the compare columns, in pnlSurfaceCompare
        private const string markTabsForm = "<!--TABS-F-->";    // the form's tab list items (li_f)
        private const string markForm = "<!--FORM-->";          // the form's tab panes, groups and inputs
        private const string markTabsView = "<!--TABS-V-->";    // the view's tab list items (li_v)
        private const string markView = "<!--VIEW-->";          // the view's tab panes, groups and labels

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the template (a virtual path, e.g. "~/controls/surface/surface.ascx") and writes
        /// outputFolder + surface.name + ".ascx" (virtual). An existing file is kept unless overwrite.
        /// </summary>
        public static void BuildSurfaceAppTemplate(oSurface surface, string templatePath, string outputFolder, bool overwrite)
        {
            string output = HttpContext.Current.Server.MapPath(outputFolder + surface.name + ".ascx");
            if (File.Exists(output) && !overwrite) return;

            string template = File.ReadAllText(HttpContext.Current.Server.MapPath(templatePath));
            Type built = File.Exists(output) ? CompiledType(outputFolder + surface.name + ".ascx") : null;
            File.WriteAllText(output, BuildSurfaceMarkup(surface, template));
            // The host drops the old compiled control when its file watcher reports the change, a
            // moment after the write: wait for that (2 s at most), so that the page the designer
            // redirects to already has the new control.
            for (int i = 0; built != null && i < 40 && CompiledType(outputFolder + surface.name + ".ascx") == built; i++)
                System.Threading.Thread.Sleep(50);
        }

        /// <summary>The template with the surface's name, title and field markup put in.</summary>
        public static string BuildSurfaceMarkup(oSurface surface, string template)
        {
            var b = new Builder(surface);
            return template
                .Replace(markRegister, b.Registers())
                .Replace(markGrid, b.Grid())
                .Replace(markCompare, b.Compare())
                .Replace(markTabsForm, b.TabsForm())
                .Replace(markForm, b.Form())
                .Replace(markTabsView, b.TabsView())
                .Replace(markView, b.View())
                .Replace("{NAME}", surface.name)
                .Replace("{TITLE}", Attr(surface.surface))
                .Replace("{MODAL}", surface.isModal ? "modal fade" : "")
                .Replace("{MODAL-DIALOG}", surface.isModal ? "modal-dialog modal-lg" : "")
                .Replace("{MODAL-CONTENT}", surface.isModal ? "modal-content" : "");
        }

        #endregion

        #region Private Methods

        /// <summary>The compiled class of a control's markup, or null when the markup does not compile.</summary>
        private static Type CompiledType(string virtualPath)
        {
            try
            {
                return System.Web.Compilation.BuildManager.GetCompiledType(virtualPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Text for an attribute value of the markup.</summary>
        private static string Attr(string text)
        {
            return HttpUtility.HtmlAttributeEncode(text ?? "");
        }

        /// <summary>Text between tags of the markup.</summary>
        private static string Html(string text)
        {
            return HttpUtility.HtmlEncode(text ?? "");
        }

        /// <summary>A data binding of a grid column as encoded text.</summary>
        private static string EvalText(string column)
        {
            return "'<%# System.Web.HttpUtility.HtmlEncode(Convert.ToString(Eval(\"" + column + "\"))) %>'";
        }

        #endregion

        /// <summary>
        /// Builds the markup of one surface: one method per field role (pNums.FieldType). The fields
        /// are a tree by parentId: tabs at the top, groups (and sections) in tabs, inputs in groups.
        /// </summary>
        private class Builder
        {
            private readonly oSurface surface;
            private readonly List<oSurfaceField> fields = new List<oSurfaceField>();
            private readonly Dictionary<int, oModule> modules = new Dictionary<int, oModule>();
            private readonly bool gridTabbed;

            public Builder(oSurface surface)
            {
                this.surface = surface;
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surface.recId + ",1", "sequence", "pal_", true))
                    fields.Add(field);

                // The module of each module field (its controlledValue is the pal_Module recId).
                foreach (oSurfaceField field in fields)
                    if (Role(field) == pNums.FieldType.ControlledLink)
                        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", true))
                            modules[field.recId] = module;

                // Only the first grid option counts, as in the code (KeepSelectedGridTab, Page_Load).
                foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_", true))
                {
                    gridTabbed = option.isTabbed;
                    break;
                }
            }

            #region Tree

            private static pNums.FieldType Role(oSurfaceField field)
            {
                return (pNums.FieldType)field.surfaceFieldTypeId;
            }

            private static bool IsContainer(oSurfaceField field)
            {
                return Role(field) == pNums.FieldType.Tab || Role(field) == pNums.FieldType.Group || Role(field) == pNums.FieldType.Section;
            }

            private List<oSurfaceField> Children(int parentId)
            {
                return fields.FindAll(f => f.parentId == parentId);
            }

            private List<oSurfaceField> Tabs()
            {
                return fields.FindAll(f => f.parentId == 0 && Role(f) == pNums.FieldType.Tab);
            }

            /// <summary>Fields that are not containers, in sequence order, whatever their parent.</summary>
            private List<oSurfaceField> Inputs()
            {
                return fields.FindAll(f => !IsContainer(f));
            }

            /// <summary>The lookups of a field's picklist category.</summary>
            private static ArrayList Lookups(oSurfaceField field)
            {
                if (field.lookupCategory <= 0) return new ArrayList();
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", field.lookupCategory.ToString(), "recId", "pal_", true);
            }

            /// <summary>A list bound by the code from a module's table (relationalObject) has no items of its own.</summary>
            private static bool IsBound(oSurfaceField field)
            {
                return field.relationalObject.Length > 0 && field.relationalObject != "0";
            }

            /// <summary>
            /// The field whose change the code reacts to, posted back on change: marked so, or the
            /// source of another field's action (VAT, Age, Gender: surfaceTextBox_TextChanged; Visible:
            /// the show / hide rules), except Copy, which has its own button.
            /// </summary>
            private bool PostsBack(oSurfaceField field)
            {
                return field.isAutoPostback || fields.Exists(f => f.actionSource == field.recId && ActionName(f.action) != "Copy");
            }

            private static bool WantsReason(oSurfaceField field)
            {
                foreach (oSurfaceLookup lookup in Lookups(field))
                    if (lookup.wantsReason) return true;
                return false;
            }

            private static string ActionName(int actionId)
            {
                foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionId.ToString(), "", "pal_", true))
                    return action.action;
                return "";
            }

            #endregion

            #region Register

            /// <summary>One Register directive per module control the fields use.</summary>
            public string Registers()
            {
                var sb = new StringBuilder();
                var done = new List<string>();
                foreach (oModule module in modules.Values)
                {
                    if (module.control == "" || module.objectName == "" || done.Contains(module.objectName)) continue;
                    done.Add(module.objectName);
                    sb.AppendLine("<%@ Register Src=\"~/controls/" + module.control + "\" TagPrefix=\"module\" TagName=\"" + module.objectName + "\" %>");
                }
                return sb.ToString();
            }

            #endregion

            #region Form

            public string TabsForm()
            {
                var sb = new StringBuilder();
                int i = 0;
                foreach (oSurfaceField tab in Tabs())
                    sb.AppendLine("<li id=\"li_f" + tab.surfaceFieldName + "\" runat=\"server\" class=\"tb-item" + (i++ == 0 ? " active" : "") + "\"><a href=\"#f_" + surface.name + "_" + tab.surfaceFieldName + "\" data-toggle=\"tab\">" + Html(tab.surfaceFieldDisplay) + "</a></li>");
                return sb.ToString();
            }

            public string Form()
            {
                var sb = new StringBuilder();
                int i = 0;
                foreach (oSurfaceField tab in Tabs())
                    sb.Append(FormTab(tab, i++ == 0));
                // fields outside any tab
                foreach (oSurfaceField field in Children(0))
                    if (Role(field) != pNums.FieldType.Tab)
                        sb.Append(FormItem(field, ""));
                return sb.ToString();
            }

            /// <summary>A tab pane: the tab's groups and fields, and its left / right arrows (SetTabsVisibleNoWizard).</summary>
            private string FormTab(oSurfaceField tab, bool first)
            {
                string n = tab.surfaceFieldName;
                var sb = new StringBuilder();
                sb.AppendLine("<div class=\"tab-pane" + (first ? " active" : "") + "\" id=\"f_" + surface.name + "_" + n + "\">");
                sb.Append(Inline(tab, false));
                foreach (oSurfaceField child in Children(tab.recId))
                    sb.Append(FormItem(child, "f" + n));
                sb.AppendLine("<div class=\"surface-tab-nav\"><span id=\"f" + n + "Hidden\" runat=\"server\" class=\"tab-index hidden\"></span>");
                sb.AppendLine("<a id=\"btn" + n + "Left\" runat=\"server\" href=\"#\" class=\"btn btn-default\" onclick=\"$('#fsurfaceTabs a[href=\\'#f_" + surface.name + "_" + n + "\\']').parent().prev().find('a').tab('show');return false;\">&laquo; Previous</a>");
                sb.AppendLine("<a id=\"btn" + n + "Right\" runat=\"server\" href=\"#\" class=\"btn btn-default\" onclick=\"$('#fsurfaceTabs a[href=\\'#f_" + surface.name + "_" + n + "\\']').parent().next().find('a').tab('show');return false;\">Next &raquo;</a></div>");
                sb.AppendLine("</div>");
                return sb.ToString();
            }

            /// <summary>A group or a field; group = the validation group of the tab ("f" + tab name).</summary>
            private string FormItem(oSurfaceField field, string group)
            {
                if (Role(field) == pNums.FieldType.Group || Role(field) == pNums.FieldType.Section) return FormGroup(field, group);
                if (Role(field) == pNums.FieldType.Tab) return "";

                string input = FormInput(field, group);
                if (input == "") return "";

                string n = field.surfaceFieldName;
                var sb = new StringBuilder();
                if (field.actionType == (int)pNums.ActionType.ToggleViewing)
                    sb.AppendLine("<div id=\"divToggleView" + n + "\" runat=\"server\">");
                sb.AppendLine("<div id=\"srt" + n + "\" runat=\"server\" class=\"form-group surface-field\"" + (field.isHidden || field.isHiddenFromForm ? " style=\"display:none\"" : "") + ">");
                if (Role(field) != pNums.FieldType.Checkbox && Role(field) != pNums.FieldType.Content)
                    sb.AppendLine("<label class=\"control-label\">" + Html(field.surfaceFieldDisplay) + (field.required ? " *" : "") + "</label>");
                sb.Append(input);
                sb.Append(Inline(field, false));
                sb.AppendLine("</div>");
                if (field.actionType == (int)pNums.ActionType.ToggleViewing)
                    sb.AppendLine("</div>");
                return sb.ToString();
            }

            /// <summary>A group: divf + name (access level), tog + name (expanded by ExpandSurfaceGroupAccordian), up + name.</summary>
            private string FormGroup(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                var sb = new StringBuilder();
                sb.AppendLine("<div id=\"divf" + n + "\" runat=\"server\" class=\"panel panel-default surface-group\">");
                sb.AppendLine("<div class=\"panel-heading\"><a id=\"tog" + n + "\" data-toggle=\"collapse\" href=\"#cf_" + surface.name + "_" + n + "\">" + Html(field.surfaceFieldDisplay) + "</a>");
                sb.Append(Inline(field, true));
                sb.AppendLine("</div>");
                // Controlled groups start closed and open when they hold data (PopulateSurfaceForm).
                sb.AppendLine("<div id=\"cf_" + surface.name + "_" + n + "\" class=\"panel-collapse collapse" + (field.isControlled ? "" : " in") + "\">");
                sb.AppendLine("<asp:UpdatePanel ID=\"up" + n + "\" runat=\"server\" UpdateMode=\"Conditional\"><ContentTemplate><div class=\"panel-body\">");
                foreach (oSurfaceField child in Children(field.recId))
                    sb.Append(FormItem(child, group));
                sb.AppendLine("</div></ContentTemplate></asp:UpdatePanel>");
                sb.AppendLine("</div></div>");
                return sb.ToString();
            }

            /// <summary>The designer's inline buttons (EnableInlineButtons); groups also get "add a field".</summary>
            private string Inline(oSurfaceField field, bool isGroup)
            {
                string n = field.surfaceFieldName;
                return "<asp:Panel ID=\"pnlInline" + n + "\" runat=\"server\" CssClass=\"surface-inline\" Visible=\"false\">" +
                       "<asp:LinkButton ID=\"lnkInEd" + n + "\" runat=\"server\" Text=\"Edit\" OnClick=\"lnkEditField_Click\" CausesValidation=\"false\" /> " +
                       (isGroup ? "<asp:LinkButton ID=\"lnkInAd" + n + "\" runat=\"server\" Text=\"Add field\" OnClick=\"btnNewGroupField_Click\" CausesValidation=\"false\" /> " : "") +
                       "<asp:LinkButton ID=\"lnkInDel" + n + "\" runat=\"server\" Text=\"Remove\" OnClick=\"lnkRemoveField_Click\" CausesValidation=\"false\" OnClientClick=\"return confirm('Remove this field?');\" /> " +
                       "<a id=\"lnkInMove" + n + "\" runat=\"server\" href=\"javascript:void(0)\" class=\"surface-move\">Move</a>" +
                       "</asp:Panel>\r\n";
            }

            /// <summary>The input of a field by its role; "" for a role the form has no control for.</summary>
            private string FormInput(oSurfaceField field, string group)
            {
                switch (Role(field))
                {
                    case pNums.FieldType.Text:
                    case pNums.FieldType.Hidden:
                    case pNums.FieldType.Varchar:
                    case pNums.FieldType.txtEmail:
                        return FormTextBox(field, group, "form-control") + CopyButton(field);
                    case pNums.FieldType.Number: return FormTextBox(field, group, "form-control surface-number") + CopyButton(field);
                    case pNums.FieldType.Decimal:
                    case pNums.FieldType.Currency:
                        return FormTextBox(field, group, "form-control surface-decimal") + CopyButton(field);
                    case pNums.FieldType.Date: return FormTextBox(field, group, "form-control datepicker") + CopyButton(field);
                    case pNums.FieldType.Checkbox: return FormCheckBox(field);
                    case pNums.FieldType.DropDown: return FormDropDown(field, group);
                    case pNums.FieldType.RadioButtonList: return FormRadioList(field, group);
                    case pNums.FieldType.MultiSelect: return FormListBox(field, group);
                    case pNums.FieldType.Note: return FormTextArea(field, group) + CopyButton(field);
                    case pNums.FieldType.txtMultiple: return FormParts(field) + CopyButton(field);
                    case pNums.FieldType.CheckBoxList: return FormCheckBoxList(field);
                    case pNums.FieldType.LookupRelates: return FormRelated(field);
                    case pNums.FieldType.Children: return FormChildGrid(field);
                    case pNums.FieldType.Image: return FormImage(field);
                    case pNums.FieldType.Button: return FormButton(field);
                    case pNums.FieldType.ControlledLink: return FormModule(field, "");
                    case pNums.FieldType.Content: return Content(field);
                    case pNums.FieldType.FlashPlayer: return "<asp:Label ID=\"" + field.surfaceFieldName + "\" runat=\"server\" />\r\n";
                    case pNums.FieldType.Attachment: return FormAttachments(field);
                    case pNums.FieldType.Notes: return FormNotes(field);
                }
                return "";
            }

            /// <summary>Text, number, decimal, currency, date: a TextBox (surfaceTextBox_TextChanged works out VAT, age, gender).</summary>
            private string FormTextBox(oSurfaceField field, string group, string css)
            {
                string n = field.surfaceFieldName;
                return "<asp:TextBox ID=\"" + n + "\" runat=\"server\" CssClass=\"" + css + "\"" +
                       (field.length > 0 ? " MaxLength=\"" + field.length + "\"" : "") +
                       (field.placeholder != "" ? " placeholder=\"" + Attr(field.placeholder) + "\"" : (Role(field) == pNums.FieldType.Date ? " placeholder=\"dd/mm/yyyy\"" : "")) +
                       (PostsBack(field) ? " AutoPostBack=\"true\" OnTextChanged=\"surfaceTextBox_TextChanged\"" : "") + " />\r\n" +
                       Required(field, n, group, "");
            }

            /// <summary>A required field's validator; it belongs to its tab's group (Next and Finish validate the tab).</summary>
            private static string Required(oSurfaceField field, string controlId, string group, string initialValue)
            {
                if (!field.required) return "";
                return "<asp:RequiredFieldValidator ID=\"val" + field.surfaceFieldName + "\" runat=\"server\" ControlToValidate=\"" + controlId + "\" ValidationGroup=\"" + group + "\"" +
                       (initialValue != "" ? " InitialValue=\"" + initialValue + "\"" : "") +
                       " ErrorMessage=\"" + Attr(field.surfaceFieldDisplay) + " is required.\" Display=\"Dynamic\" CssClass=\"text-danger\" />\r\n";
            }

            /// <summary>A field with the "Copy" action gets a button "btn" + name (surfaceActionButton_Click).</summary>
            private static string CopyButton(oSurfaceField field)
            {
                if (field.action <= 0 || ActionName(field.action) != "Copy") return "";
                return "<asp:Button ID=\"btn" + field.surfaceFieldName + "\" runat=\"server\" CssClass=\"btn btn-link\" Text=\"Copy\" OnClick=\"surfaceActionButton_Click\" CausesValidation=\"false\" />\r\n";
            }

            private string FormCheckBox(oSurfaceField field)
            {
                return "<div class=\"checkbox\"><label><asp:CheckBox ID=\"" + field.surfaceFieldName + "\" runat=\"server\" OnCheckedChanged=\"surfaceCheckbox_OnCheckedChanged\"" +
                       (PostsBack(field) ? " AutoPostBack=\"true\"" : "") + " /> " + Html(field.surfaceFieldDisplay) + "</label></div>\r\n";
            }

            /// <summary>"Select" (0) and the picklist's lookups; a list bound from a module's table gets its items from the code.</summary>
            private static string LookupItems(oSurfaceField field, bool withSelect)
            {
                if (IsBound(field)) return "";
                var sb = new StringBuilder();
                if (withSelect) sb.Append("<asp:ListItem Value=\"0\" Text=\"Select\" />");
                foreach (oSurfaceLookup lookup in Lookups(field))
                    sb.Append("<asp:ListItem Value=\"" + lookup.recId + "\" Text=\"" + Attr(lookup.display) + "\" />");
                return sb.ToString();
            }

            /// <summary>The reason box of a lookup that wants a reason, and its validator (off until the code turns it on).</summary>
            private static string Reason(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                return "<asp:TextBox ID=\"reason" + n + "\" runat=\"server\" CssClass=\"form-control surface-reason\" placeholder=\"Reason\" Enabled=\"false\" />\r\n" +
                       "<asp:RequiredFieldValidator ID=\"req" + n + "\" runat=\"server\" ControlToValidate=\"reason" + n + "\" ValidationGroup=\"" + group + "\" Enabled=\"false\" ErrorMessage=\"A reason for " + Attr(field.surfaceFieldDisplay) + " is required.\" Display=\"Dynamic\" CssClass=\"text-danger\" />\r\n";
            }

            private string FormDropDown(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                return "<asp:DropDownList ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control\" OnSelectedIndexChanged=\"surfaceDropDownList_SelectedIndexChanged\"" +
                       (PostsBack(field) || WantsReason(field) ? " AutoPostBack=\"true\"" : "") + ">" + LookupItems(field, true) + "</asp:DropDownList>\r\n" +
                       Required(field, n, group, "0") + Reason(field, group);
            }

            private string FormRadioList(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                return "<asp:RadioButtonList ID=\"" + n + "\" runat=\"server\" RepeatDirection=\"Horizontal\" RepeatLayout=\"Flow\" CssClass=\"radio-inline\" OnSelectedIndexChanged=\"surfaceRadioButtonList_SelectedIndexChanged\"" +
                       (PostsBack(field) || WantsReason(field) ? " AutoPostBack=\"true\"" : "") + ">" + LookupItems(field, false) + "</asp:RadioButtonList>\r\n" +
                       Required(field, n, group, "") + Reason(field, group);
            }

            private static string FormListBox(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                return "<asp:ListBox ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control\" SelectionMode=\"Multiple\">" + LookupItems(field, false) + "</asp:ListBox>\r\n" +
                       Required(field, n, group, "");
            }

            private static string FormTextArea(oSurfaceField field, string group)
            {
                string n = field.surfaceFieldName;
                return "<textarea id=\"" + n + "\" runat=\"server\" class=\"form-control\" rows=\"4\"" +
                       (field.placeholder != "" ? " placeholder=\"" + Attr(field.placeholder) + "\"" : "") + "></textarea>\r\n" +
                       Required(field, n, group, "");
            }

            /// <summary>Numbered parts: boxes name + 1 … 6, saved as "~1~a~|~~2~b…" (SaveSurfaceForm reads six).</summary>
            private static string FormParts(oSurfaceField field)
            {
                var sb = new StringBuilder("<div class=\"form-inline surface-parts\">");
                for (int i = 1; i <= 6; i++)
                    sb.Append("<asp:TextBox ID=\"" + field.surfaceFieldName + i + "\" runat=\"server\" CssClass=\"form-control\" />");
                return sb.Append("</div>\r\n").ToString();
            }

            /// <summary>
            /// A check-box group: a CheckBoxList (alternateView), else a Panel of wrappers, each a
            /// Panel with no ID whose first control is the CheckBox name_lookupId, and, when the lookup
            /// wants a reason, its TextBox name_lookupIdText.
            /// </summary>
            private string FormCheckBoxList(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                if (field.alternateView)
                    return "<asp:CheckBoxList ID=\"" + n + "\" runat=\"server\" RepeatLayout=\"Flow\" RepeatDirection=\"Horizontal\">" + LookupItems(field, false) + "</asp:CheckBoxList>\r\n";

                var sb = new StringBuilder("<asp:Panel ID=\"" + n + "\" runat=\"server\" CssClass=\"surface-checkgroup\">\r\n");
                foreach (oSurfaceLookup lookup in Lookups(field))
                {
                    string id = n + "_" + lookup.recId;
                    sb.Append("<asp:Panel runat=\"server\" CssClass=\"checkbox-inline\">");
                    // The text is the lookup as it is (the show / hide rule compares it with actionValue);
                    // a box that posts back does so through its wrapper (CheckBox_FixAutoPostBack_OnPreRender).
                    sb.Append("<asp:CheckBox ID=\"" + id + "\" runat=\"server\" Text=\"" + Attr(lookup.display) + "\" OnCheckedChanged=\"surfaceCheckboxList_OnCheckedChanged\"" +
                              (lookup.wantsReason || PostsBack(field) ? " OnPreRender=\"CheckBox_FixAutoPostBack_OnPreRender\"" : "") + " />");
                    if (lookup.wantsReason)
                        sb.Append(" <asp:TextBox ID=\"" + id + "Text\" runat=\"server\" CssClass=\"form-control input-sm\" Enabled=\"false\" />");
                    sb.Append("</asp:Panel>\r\n");
                }
                return sb.Append("</asp:Panel>\r\n").ToString();
            }

            /// <summary>A value of a field of another surface (or the user / date of the item): two labels and a picture.</summary>
            private static string FormRelated(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                return "<asp:Label ID=\"lbl" + n + "Label\" runat=\"server\" CssClass=\"control-label\" /> <asp:Label ID=\"lbl" + n + "Value\" runat=\"server\" CssClass=\"form-control-static\" />\r\n" +
                       "<div id=\"" + n + "Div\" runat=\"server\" class=\"surface-image\"></div>\r\n";
            }

            private static string FormImage(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                return "<div id=\"" + n + "Div\" runat=\"server\" class=\"surface-image\"></div>\r\n" +
                       "<telerik:RadAsyncUpload ID=\"" + n + "\" runat=\"server\" />\r\n";
            }

            /// <summary>
            /// A button (surfaceButton_Click: the patient status, the copy buttons), or one of the
            /// navigation buttons its name ends with (ButtonHandler); the debtors and sales buttons act
            /// on a saved item, so they are links of the grid rows (GridCell), not of the form.
            /// </summary>
            private static string FormButton(oSurfaceField field)
            {
                string handler = ButtonHandler(field);
                if (handler == "btnDebtors_Click" || handler == "btnSales_Click") return "";
                return "<asp:Button ID=\"" + field.surfaceFieldName + "\" runat=\"server\" CssClass=\"btn btn-warning\" Text=\"" +
                       Attr(field.controlText != "" ? field.controlText : field.surfaceFieldDisplay) + "\" OnClick=\"" + handler + "\" CausesValidation=\"false\" />\r\n";
            }

            /// <summary>
            /// The click handler of a button field by the last part of its name: _Mediswitch
            /// (btnMediswitch_Click: the MediSwitch modal), _Close (btnClose_Click: the page again),
            /// _Debtors (btnDebtors_Click: the item to /pages/enquiry), _Sales (btnSales_Click: the
            /// item to /pages/sales); any other button: surfaceButton_Click.
            /// </summary>
            private static string ButtonHandler(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                switch (n.Substring(n.LastIndexOf('_') + 1))
                {
                    case "Mediswitch": return "btnMediswitch_Click";
                    case "Close": return "btnClose_Click";
                    case "Debtors": return "btnDebtors_Click";
                    case "Sales": return "btnSales_Click";
                }
                return "surfaceButton_Click";
            }

            /// <summary>A module control: ID objectName + name (+ "View" in the view); a body map is drawn by the site script.</summary>
            private string FormModule(oSurfaceField field, string suffix)
            {
                oModule module;
                if (!modules.TryGetValue(field.recId, out module)) return "";
                if (module.module == "BodyMap" || module.control == "" || module.objectName == "")
                    return "<div class=\"bodyMap\"></div>\r\n";
                return "<module:" + module.objectName + " ID=\"" + module.objectName + field.surfaceFieldName + suffix + "\" runat=\"server\" />\r\n";
            }

            /// <summary>A content block: the pal_Content row's HTML, as it is (a server tag in it is not run).</summary>
            private static string Content(oSurfaceField field)
            {
                foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", field.contentId.ToString(), "", "pal_", true))
                    return "<div class=\"surface-content\">" + content.contentHTML.Replace("<%", "&lt;%") + "</div>\r\n";
                return "";
            }

            /// <summary>An attachments field: its button (the ID is the field name, kept with the file) and its list.</summary>
            private static string FormAttachments(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                return "<asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" Text=\"Add a file\" OnClick=\"btnfAddFile_Click\" CausesValidation=\"false\" />\r\n" +
                       "<div id=\"" + n + "fAttachments\" runat=\"server\" class=\"surface-attachments\"></div>\r\n";
            }

            private static string FormNotes(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                return "<asp:LinkButton ID=\"" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" Text=\"Add a note\" OnClick=\"btnfAddNotes_Click\" CausesValidation=\"false\" />\r\n" +
                       "<div id=\"" + n + "fNotes\" runat=\"server\" class=\"surface-notes\"></div>\r\n";
            }

            /// <summary>
            /// A child surface's grid (relationalSurface = its name): div + name, the New button
            /// btnNewChild_{child surface id}_{name}, and the panels pnlSurface{Grid,Compare,Form}_{surface id}_{name};
            /// the grid panel holds the repeater the code binds to the child rows.
            /// </summary>
            private string FormChildGrid(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                string x = field.surfaceId + "_" + n;
                oSurface child = ChildSurface(field);
                var sb = new StringBuilder();
                sb.AppendLine("<div id=\"div" + n + "\" runat=\"server\" class=\"surface-children\">");
                if (child != null)
                {
                    sb.AppendLine("<asp:LinkButton ID=\"btnNewChild_" + child.recId + "_" + n + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" Text=\"New\" OnClick=\"btnNewChild_Click\" CausesValidation=\"false\" />");
                    if (field.isComparable)
                    {
                        sb.AppendLine("<asp:LinkButton ID=\"btnGridViewChild_" + x + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" Text=\"List\" OnClick=\"btnGridViewChild_Click\" CausesValidation=\"false\" />");
                        sb.AppendLine("<asp:LinkButton ID=\"btnCompareViewChild_" + x + "\" runat=\"server\" CssClass=\"btn btn-default btn-sm\" Text=\"Compare\" OnClick=\"btnCompareViewChild_Click\" CausesValidation=\"false\" />");
                    }
                }
                sb.AppendLine("<asp:Panel ID=\"pnlSurfaceGrid_" + x + "\" runat=\"server\">");
                // One list of the child's fields: the row's hidden cell holds the fields it does not show (by reference).
                List<oSurfaceField> inputs = child != null ? ChildInputs(child) : null;
                if (child != null) sb.Append(GridRepeater("rpt" + field.recId, inputs.FindAll(f => f.isGrid), inputs, true, false));
                sb.AppendLine("</asp:Panel>");
                // The children side by side (BindCompareDropdowns(child, name)) and, for a row limit
                // of 1, the single child as a view (PopulateSurfaceView(child, true): lblv + child id + name).
                sb.AppendLine("<asp:Panel ID=\"pnlSurfaceCompare_" + x + "\" runat=\"server\" Visible=\"false\">");
                if (child != null && field.isComparable) sb.Append(CompareColumns(child, ChildInputs(child), "__" + n, "Child"));
                sb.AppendLine("</asp:Panel>");
                sb.AppendLine("<asp:Panel ID=\"pnlSurfaceForm_" + x + "\" runat=\"server\" Visible=\"false\">");
                if (child != null && field.relationalValues == "1") sb.Append(ChildView(child));
                sb.AppendLine("</asp:Panel>");
                sb.AppendLine("</div>");
                return sb.ToString();
            }

            private static oSurface ChildSurface(oSurfaceField field)
            {
                foreach (oSurface child in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface, "", "pal_", true))
                    return child;
                return null;
            }

            /// <summary>The single child's values: a label lblv + child surface id + name per field the view shows.</summary>
            private static string ChildView(oSurface child)
            {
                var sb = new StringBuilder();
                foreach (oSurfaceField f in ChildInputs(child))
                {
                    if (f.isHiddenFromView) continue;
                    string id = "lblv" + child.recId + f.surfaceFieldName;
                    string value = Role(f) == pNums.FieldType.Note
                        ? "<textarea id=\"" + id + "\" runat=\"server\" class=\"form-control\" rows=\"3\" readonly=\"readonly\"></textarea>"
                        : "<asp:Label ID=\"" + id + "\" runat=\"server\" CssClass=\"form-control-static surface-value\" />";
                    sb.AppendLine("<div class=\"form-group surface-field\"><label class=\"control-label\">" + Html(f.surfaceFieldDisplay) + "</label> " + value + "</div>");
                }
                return sb.ToString();
            }

            /// <summary>The child surface's active fields that are not containers.</summary>
            private static List<oSurfaceField> ChildInputs(oSurface child)
            {
                var list = new List<oSurfaceField>();
                foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", child.recId + ",1", "sequence", "pal_", true))
                    if (!IsContainer(f)) list.Add(f);
                return list;
            }

            #endregion

            #region View

            public string TabsView()
            {
                var sb = new StringBuilder();
                int i = 0;
                foreach (oSurfaceField tab in Tabs())
                    sb.AppendLine("<li id=\"li_v" + tab.surfaceFieldName + "\" runat=\"server\" class=\"tb-item" + (i++ == 0 ? " active" : "") + "\"><a href=\"#v_" + surface.name + "_" + tab.surfaceFieldName + "\" data-toggle=\"tab\">" + Html(tab.surfaceFieldDisplay) + "</a></li>");
                return sb.ToString();
            }

            public string View()
            {
                var sb = new StringBuilder();
                int i = 0;
                foreach (oSurfaceField tab in Tabs())
                {
                    sb.AppendLine("<div class=\"tab-pane" + (i++ == 0 ? " active" : "") + "\" id=\"v_" + surface.name + "_" + tab.surfaceFieldName + "\">");
                    foreach (oSurfaceField child in Children(tab.recId))
                        sb.Append(ViewItem(child));
                    sb.AppendLine("</div>");
                }
                foreach (oSurfaceField field in Children(0))
                    if (Role(field) != pNums.FieldType.Tab)
                        sb.Append(ViewItem(field));
                return sb.ToString();
            }

            private string ViewItem(oSurfaceField field)
            {
                if (field.isHiddenFromView || Role(field) == pNums.FieldType.Tab) return "";
                if (Role(field) == pNums.FieldType.Group || Role(field) == pNums.FieldType.Section) return ViewGroup(field);

                string value = ViewValue(field);
                if (value == "") return "";
                return "<div class=\"form-group surface-field\"><label class=\"control-label\">" + Html(field.surfaceFieldDisplay) + "</label>\r\n" + value + "</div>\r\n";
            }

            /// <summary>A group: divv + name (access level), upv + name.</summary>
            private string ViewGroup(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                var sb = new StringBuilder();
                sb.AppendLine("<div id=\"divv" + n + "\" runat=\"server\" class=\"panel panel-default surface-group\">");
                sb.AppendLine("<div class=\"panel-heading\">" + Html(field.surfaceFieldDisplay) + "</div>");
                sb.AppendLine("<asp:UpdatePanel ID=\"upv" + n + "\" runat=\"server\" UpdateMode=\"Conditional\"><ContentTemplate><div class=\"panel-body\">");
                foreach (oSurfaceField child in Children(field.recId))
                    sb.Append(ViewItem(child));
                sb.AppendLine("</div></ContentTemplate></asp:UpdatePanel></div>");
                return sb.ToString();
            }

            /// <summary>The read-only control of a field by its role (PopulateSurfaceView): mostly the Label lblv + name.</summary>
            private string ViewValue(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                switch (Role(field))
                {
                    case pNums.FieldType.Text:
                    case pNums.FieldType.Number:
                    case pNums.FieldType.Decimal:
                    case pNums.FieldType.Date:
                    case pNums.FieldType.Checkbox:
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.RadioButtonList:
                    case pNums.FieldType.MultiSelect:
                    case pNums.FieldType.Currency:
                    case pNums.FieldType.CheckBoxList:
                    case pNums.FieldType.FlashPlayer:
                        return "<asp:Label ID=\"lblv" + n + "\" runat=\"server\" CssClass=\"form-control-static surface-value\" />\r\n";
                    case pNums.FieldType.Note:
                        return "<textarea id=\"lblv" + n + "\" runat=\"server\" class=\"form-control\" rows=\"4\" readonly=\"readonly\"></textarea>\r\n";
                    case pNums.FieldType.LookupRelates:
                        return "<asp:Label ID=\"lblv" + n + "Label\" runat=\"server\" CssClass=\"control-label\" /> <asp:Label ID=\"lblv" + n + "Value\" runat=\"server\" CssClass=\"form-control-static\" />\r\n" +
                               "<div id=\"v" + n + "Div\" runat=\"server\" class=\"surface-image\"></div>\r\n";
                    case pNums.FieldType.Image:
                        return "<div id=\"v" + n + "Div\" runat=\"server\" class=\"surface-image\"></div>\r\n";
                    case pNums.FieldType.Button:
                        return "<asp:Button ID=\"btnv" + n + "\" runat=\"server\" CssClass=\"btn btn-warning\" Text=\"" + Attr(field.controlText != "" ? field.controlText : field.surfaceFieldDisplay) + "\" OnClientClick=\"return false;\" />\r\n";
                    case pNums.FieldType.ControlledLink:
                        return FormModule(field, "View");
                    case pNums.FieldType.Content:
                        return Content(field);
                    case pNums.FieldType.Attachment:
                        return "<div id=\"" + n + "vAttachments\" runat=\"server\" class=\"surface-attachments\"></div>\r\n";
                    case pNums.FieldType.Notes:
                        return "<div id=\"" + n + "vNotes\" runat=\"server\" class=\"surface-notes\"></div>\r\n";
                    case pNums.FieldType.Children:
                        return ViewChildGrid(field);
                }
                return "";
            }

            /// <summary>A child surface's rows: divv + name and the Panel pnlSurfaceGrid_v{surface id}_{name} holding the repeater (BindChildGrid casts it to Panel).</summary>
            private string ViewChildGrid(oSurfaceField field)
            {
                string n = field.surfaceFieldName;
                oSurface child = ChildSurface(field);
                return "<div id=\"divv" + n + "\" runat=\"server\" class=\"surface-children\">\r\n" +
                       "<asp:Panel ID=\"pnlSurfaceGrid_v" + field.surfaceId + "_" + n + "\" runat=\"server\">\r\n" +
                       (child != null ? GridRepeater("rptv" + field.recId, ChildInputs(child).FindAll(f => f.isGrid), ChildInputs(child), true, true) : "") +
                       "</asp:Panel></div>\r\n";
            }

            #endregion

            #region Grid

            /// <summary>
            /// The grid: one repeater of the surface's grid fields, or, when the grid options say
            /// tabbed, a tab (#gSurfaceTabs) per tab of the surface with a repeater "rpt" + tab recId
            /// of that tab's grid fields (KeepSelectedGridTab reads the tab from the repeater's ID).
            /// </summary>
            public string Grid()
            {
                if (!gridTabbed)
                    return GridRepeater("rptSurfaceGrid", Inputs().FindAll(f => f.isGrid), Inputs(), false, false);

                var sb = new StringBuilder("<ul id=\"gSurfaceTabs\" class=\"nav nav-tabs\">\r\n");
                int i = 0;
                foreach (oSurfaceField tab in Tabs())
                    sb.AppendLine("<li" + (i++ == 0 ? " class=\"active\"" : "") + "><a href=\"#g_" + surface.name + "_" + tab.surfaceFieldName + "\" data-toggle=\"tab\">" + Html(tab.surfaceFieldDisplay) + "</a></li>");
                sb.AppendLine("</ul><div class=\"tab-content\">");
                i = 0;
                foreach (oSurfaceField tab in Tabs())
                {
                    sb.AppendLine("<div class=\"tab-pane" + (i++ == 0 ? " active" : "") + "\" id=\"g_" + surface.name + "_" + tab.surfaceFieldName + "\">");
                    sb.Append(GridRepeater("rpt" + tab.recId, GridFieldsOf(tab.recId), Inputs(), false, false));
                    sb.AppendLine("</div>");
                }
                return sb.AppendLine("</div>").ToString();
            }

            private List<oSurfaceField> GridFieldsOf(int parentId)
            {
                var list = new List<oSurfaceField>();
                foreach (oSurfaceField child in Children(parentId))
                {
                    if (IsContainer(child)) list.AddRange(GridFieldsOf(child.recId));
                    else if (child.isGrid) list.Add(child);
                }
                return list;
            }

            /// <summary>
            /// A grid repeater: a header (thEdit / thDelete, which the row and grid edit relabel) and
            /// per row the status (hfActive, hfStatus, lblStatus), a cell per shown field, and the row
            /// links with the item's recId (lnkEdit, lnkSaveRow, lnkRemove, lnkCancel, lnkView, lnkClone).
            /// The row and grid edit walk every field of the surface and look its controls up in the
            /// row; Mono's FindControl, not finding an ID in the row, looks in the surface control and
            /// would hand them the form's inputs. So each row also holds, in a hidden cell, the cell
            /// controls of the fields the grid does not show. A child surface's grid uses the child
            /// handlers; the view's child grid only views.
            /// </summary>
            private string GridRepeater(string id, List<oSurfaceField> shown, List<oSurfaceField> all, bool isChild, bool viewOnly)
            {
                string c = isChild ? "Child" : "";
                var sb = new StringBuilder();
                sb.AppendLine("<asp:Repeater ID=\"" + id + "\" runat=\"server\"" + (isChild ? "" : " OnItemDataBound=\"rptSurfaceGrid_ItemDataBound\"") + ">");
                sb.Append("<HeaderTemplate><table class=\"table table-striped table-condensed surface-table\"><thead><tr>");
                if (!isChild) sb.Append("<th></th>");
                foreach (oSurfaceField field in shown)
                    sb.Append("<th>" + Html(field.surfaceFieldDisplay) + "</th>");
                if (!viewOnly) sb.Append("<th id=\"thEdit\" runat=\"server\">Edit</th><th id=\"thDelete\" runat=\"server\">Delete</th>");
                sb.AppendLine("<th>View</th></tr></thead><tbody></HeaderTemplate>");

                sb.Append("<ItemTemplate><tr>");
                if (!isChild)
                    sb.Append("<td><asp:HiddenField ID=\"hfActive\" runat=\"server\" Value='<%# Eval(\"isActive\") %>' /><asp:HiddenField ID=\"hfStatus\" runat=\"server\" Value='<%# Eval(\"isWizardCompleted\") %>' /><asp:Label ID=\"lblStatus\" runat=\"server\" /></td>");
                foreach (oSurfaceField field in shown)
                    sb.Append("<td>" + GridCell(field, viewOnly) + "</td>");
                string arg = " CommandArgument='<%# Eval(\"itemID\") %>' CausesValidation=\"false\"";
                if (!viewOnly)
                {
                    sb.Append("<td><asp:LinkButton ID=\"lnkEdit\" runat=\"server\" Text=\"Edit\" OnClick=\"lnkEdit" + c + "_Click\"" + arg + " />" +
                              "<asp:LinkButton ID=\"lnkSaveRow\" runat=\"server\" Text=\"Save\" CssClass=\"noShow\" OnClick=\"lnkSaveRow" + c + "_Click\"" + arg + " /></td>");
                    sb.Append("<td><asp:LinkButton ID=\"lnkRemove\" runat=\"server\" Text=\"Delete\" OnClick=\"lnkRemove" + c + "_Click\" OnClientClick=\"return confirm('Delete this item?');\"" + arg + " />" +
                              "<asp:LinkButton ID=\"lnkCancel\" runat=\"server\" Text=\"Cancel\" CssClass=\"noShow\" OnClick=\"lnkCancel" + c + "_Click\"" + arg + " /></td>");
                }
                sb.Append("<td><asp:LinkButton ID=\"lnkView\" runat=\"server\" Text=\"View\" OnClick=\"lnkView" + c + "_Click\"" + arg + " />");
                if (!viewOnly) sb.Append(" <asp:LinkButton ID=\"lnkClone\" runat=\"server\" Text=\"Clone\" OnClick=\"lnkClone" + c + "_Click\"" + arg + " />");
                sb.Append("</td>");
                if (!viewOnly)
                {
                    sb.Append("<td style=\"display:none\">");
                    foreach (oSurfaceField field in all)
                        if (!shown.Contains(field) && HasRowInput(field))
                            sb.Append(GridCell(field, false));
                    sb.Append("</td>");
                }
                sb.AppendLine("</tr></ItemTemplate>");
                sb.AppendLine("<FooterTemplate></tbody></table></FooterTemplate>");
                sb.AppendLine("</asp:Repeater>");
                return sb.ToString();
            }

            /// <summary>The roles the row and grid edit read an input of.</summary>
            private static bool HasRowInput(oSurfaceField field)
            {
                switch (Role(field))
                {
                    case pNums.FieldType.Text:
                    case pNums.FieldType.Hidden:
                    case pNums.FieldType.Varchar:
                    case pNums.FieldType.txtEmail:
                    case pNums.FieldType.Number:
                    case pNums.FieldType.Decimal:
                    case pNums.FieldType.Currency:
                    case pNums.FieldType.Date:
                    case pNums.FieldType.Checkbox:
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.RadioButtonList:
                    case pNums.FieldType.Note:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// A grid cell: the value (lbl + name, lblToSort + name) and, hidden until a row or the
            /// grid is edited, the input the row / grid edit reads (the name itself, holding the row's
            /// value); a check box shows as a disabled CheckBox lblchk + name.
            /// </summary>
            private static string GridCell(oSurfaceField field, bool viewOnly)
            {
                string n = field.surfaceFieldName;
                string value = "Convert.ToString(Eval(\"" + n + "\"))";
                string sort = "<asp:Label ID=\"lblToSort" + n + "\" runat=\"server\" CssClass=\"noShow\" Text=" + EvalText(n) + " />";
                string isTrue = "'<%# " + value + " == \"True\" %>'";
                if (Role(field) == pNums.FieldType.Checkbox)
                    return "<asp:CheckBox ID=\"lblchk" + n + "\" runat=\"server\" Enabled=\"false\" Checked=" + isTrue + " />" + sort +
                           (viewOnly ? "" : "<asp:CheckBox ID=\"" + n + "\" runat=\"server\" CssClass=\"noShow\" Checked=" + isTrue + " />");

                string cell = "<asp:Label ID=\"lbl" + n + "\" runat=\"server\" Text=" + EvalText(n) + " />" + sort;
                if (viewOnly) return cell;
                switch (Role(field))
                {
                    case pNums.FieldType.Text:
                    case pNums.FieldType.Hidden:
                    case pNums.FieldType.Varchar:
                    case pNums.FieldType.txtEmail:
                    case pNums.FieldType.Number:
                    case pNums.FieldType.Decimal:
                    case pNums.FieldType.Currency:
                    case pNums.FieldType.Date:
                        return cell + "<asp:TextBox ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control input-sm noShow\" Text='<%# " + value + " %>' />";
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.RadioButtonList:
                        return cell + "<asp:DropDownList ID=\"" + n + "\" runat=\"server\" CssClass=\"form-control input-sm noShow\"" + (IsBound(field) ? "" : " SelectedValue='<%# " + LookupValue(field, value) + " %>'") + ">" + LookupItems(field, true) + "</asp:DropDownList>";
                    case pNums.FieldType.Note:
                        return cell + "<textarea id=\"" + n + "\" runat=\"server\" class=\"noShow\" value='<%# " + value + " %>'></textarea>";
                    case pNums.FieldType.Composite:
                        return "<asp:LinkButton ID=\"" + n + "\" runat=\"server\" Text=" + EvalText(n) + " OnClick=\"btnComposite_Click\" CommandArgument='<%# Eval(\"itemID\") %>' CausesValidation=\"false\" />" + sort;
                    case pNums.FieldType.Button:
                        string handler = ButtonHandler(field);
                        if (handler == "btnDebtors_Click" || handler == "btnSales_Click")
                            return "<asp:LinkButton ID=\"" + n + "\" runat=\"server\" Text=\"" + Attr(field.controlText != "" ? field.controlText : field.surfaceFieldDisplay) + "\" OnClick=\"" + handler + "\" CommandArgument='<%# Eval(\"itemID\") %>' CausesValidation=\"false\" />" + sort;
                        break;
                    case pNums.FieldType.Image:
                        // the row's picture edit (surfaceImageEdit_Click: the item and field to #modImageUpload)
                        return cell + " <asp:LinkButton ID=\"img" + n + "\" runat=\"server\" Text=\"Change\" OnClick=\"surfaceImageEdit_Click\" data-id='<%# Eval(\"itemID\") %>' data-fieldId=\"" + field.recId + "\" CausesValidation=\"false\" />";
                }
                return cell;
            }

            /// <summary>
            /// The grid's data holds a lookup's display text: the expression that gives its recId
            /// (the list's value; "0", "Select", for none).
            /// </summary>
            private static string LookupValue(oSurfaceField field, string value)
            {
                var sb = new StringBuilder();
                foreach (oSurfaceLookup lookup in Lookups(field))
                    sb.Append(value + " == \"" + lookup.display.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" ? \"" + lookup.recId + "\" : ");
                return sb.Append("\"0\"").ToString();
            }

            #endregion

            #region Compare

            /// <summary>
            /// The compare view (surface.isComparable): columnCount columns, each a drop-down
            /// ddlCompare_{i}__{surface id} of items, its edit and clone links, and a label
            /// lblC_{i}{name} per field.
            /// </summary>
            public string Compare()
            {
                if (!surface.isComparable) return "";
                return CompareColumns(surface, Inputs(), "", "");
            }

            /// <summary>
            /// The columns of a compare view of surface s. A child grid's compare (suffix "__" + the
            /// grid field's name, c = "Child") uses the child handlers and puts the suffix after every
            /// ID, as BindCompareDropdowns and PopulateSurfaceCompareView look them up.
            /// </summary>
            private static string CompareColumns(oSurface s, List<oSurfaceField> inputs, string suffix, string c)
            {
                if (s.columnCount <= 0) return "";
                var sb = new StringBuilder("<div class=\"row\">\r\n");
                int width = Math.Max(1, 12 / s.columnCount);
                for (int i = 1; i <= s.columnCount; i++)
                {
                    string x = i + "__" + s.recId + suffix;
                    sb.AppendLine("<div class=\"col-md-" + width + "\">");
                    sb.AppendLine("<asp:DropDownList ID=\"ddlCompare_" + x + "\" runat=\"server\" CssClass=\"form-control\" AutoPostBack=\"true\" OnSelectedIndexChanged=\"ddlCompare_SelectedIndexChanged\" />");
                    sb.AppendLine("<asp:LinkButton ID=\"lnkEdit_" + x + "\" runat=\"server\" Text=\"Edit\" OnClick=\"lnkEditCompare" + c + "_Click\" CausesValidation=\"false\" /> <asp:LinkButton ID=\"lnkClone_" + x + "\" runat=\"server\" Text=\"Clone\" OnClick=\"lnkCloneCompare" + c + "_Click\" CausesValidation=\"false\" />");
                    foreach (oSurfaceField field in inputs)
                        if (!field.isHiddenFromView)
                            sb.AppendLine("<div class=\"form-group\"><label class=\"control-label\">" + Html(field.surfaceFieldDisplay) + "</label> <asp:Label ID=\"lblC_" + i + field.surfaceFieldName + suffix + "\" runat=\"server\" CssClass=\"form-control-static\" /></div>");
                    sb.AppendLine("</div>");
                }
                return sb.AppendLine("</div>").ToString();
            }

            #endregion
        }
    }
}
