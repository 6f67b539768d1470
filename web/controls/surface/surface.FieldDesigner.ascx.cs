/*
 * Backs the field-designer part of a surface editor. It fills the field editor's dropdowns (field
 * types, parents, picklist categories, modules, actions, related surfaces, content and composites)
 * and shows or hides editor groups to suit the chosen field type. It copies values between an
 * oSurfaceField and the form in both directions, saves layout order from the IDs of rendered
 * controls, and handles the modal and close buttons. SurfaceApp is the shared state, and Session
 * keys carry it or item ids on to other pages. ddFieldTypes must be bound before ToggleFieldTypes,
 * BindParentFields or PopulateFieldFormValues run, because each of them reads its SelectedValue.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region "Functions"
    /// <summary>
    /// Shows or hides the top toolbar, then the inline edit, add, delete and move controls and the
    /// inline panel of each active field on the current surface. Controls are found by a fixed
    /// prefix joined to the field's surfaceFieldName, so a field named Email uses lnkInEdEmail,
    /// lnkInAdEmail and so on. Call with false to hide them all.
    /// </summary>
    private void EnableInlineButtons(bool show = true)
    {
        try
        {
            // With no surface loaded nothing changes, and Session["InlineApp"] is not written.
            if (SurfaceApp != null)
            {
                //Top menu buttons
                btnNewField.Visible = show;
                btnManagePicklists.Visible = show;
                btnGrid.Visible = show;
                lblPipe1.Visible = show;
                lblPipe2.Visible = show;
                btnLookCat.Visible = show;

                // Criteria are a comma-joined column list with matching comma-joined values, so a
                // surface with recId 12 gives "12,1": that surface's active fields, in sequence
                // order.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence", "pal_", false))
                {
                    LinkButton btnLnkEd = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + field.surfaceFieldName);
                    // FindControl returns null for a field that lacks that control, and each
                    // lookup is checked so that such fields are skipped.
                    if (btnLnkEd != null)
                        btnLnkEd.Visible = show;

                    LinkButton btnLnkAd = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + field.surfaceFieldName);
                    if (btnLnkAd != null)
                        btnLnkAd.Visible = show;

                    LinkButton btnLnkDel = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + field.surfaceFieldName);
                    if (btnLnkDel != null)
                        btnLnkDel.Visible = show;

                    // The move control is an HtmlAnchor, not a LinkButton. A direct cast to the
                    // wrong type throws, which the catch below turns into the error redirect.
                    HtmlAnchor btnLnkMove = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + field.surfaceFieldName);
                    if (btnLnkMove != null)
                        btnLnkMove.Visible = show;

                    Panel pnlLnk = (Panel)pnlSurfaceForm.FindControl("pnlInline" + field.surfaceFieldName);
                    if (pnlLnk != null)
                        pnlLnk.Visible = show;
                }

                // The surface is stored in Session whether the buttons were shown or hidden.
                Session["InlineApp"] = SurfaceApp;
            }
        }
        catch (Exception ex)
        {
            // Every handler in this class follows this pattern: log with a context prefix and the
            // session user, then redirect with endResponse false so the current request is not
            // aborted.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Turns the current order of the form's direct child controls into sequence numbers and saves
    /// them. Each kind of control has its own counter. For children li_fName, divfAddress,
    /// li_fEmail, Name gets 1, Address gets 1 and Email gets 2. Each resolved name is looked up as
    /// a surfaceFieldName on this surface, and all matches are saved in one call.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (SurfaceApp != null)
            {
                int surfaceId = SurfaceApp.recId;
                int fieldCount = 0;
                int divCount = 0;
                int otherCount = 0;

                ArrayList resultset = new ArrayList();

                // Only direct children of pnlSurfaceForm are walked, in control-tree order.
                // Controls nested inside them are not counted.
                foreach (Control ctrlMain in pnlSurfaceForm.Controls)
                {
                    if (ctrlMain.ID != null)
                    {
                        string colName = string.Empty;
                        int seq = 0;

                        // The prefix is removed to leave the field name, so li_fPhone maps to
                        // surfaceFieldName Phone.
                        if (ctrlMain.ID.StartsWith("li_f"))
                        {
                            fieldCount++;
                            colName = ctrlMain.ID.Replace("li_f", "");
                            seq = fieldCount;
                        }
                        else if (ctrlMain.ID.StartsWith("divf"))
                        {
                            //collection of fields in a group
                            divCount++;
                            colName = ctrlMain.ID.Replace("divf", "");
                            seq = divCount;
                        }
                        else if (!ctrlMain.ID.StartsWith("val") && !ctrlMain.ID.StartsWith("lnk") && !ctrlMain.ID.StartsWith("up") &&
                        !ctrlMain.ID.StartsWith("req") && !ctrlMain.ID.StartsWith("pnl") && !ctrlMain.ID.StartsWith("lbl"))
                        {
                            otherCount++;
                            colName = ctrlMain.ID;
                            seq = otherCount;
                        }

                        // colName stays empty for skipped controls, and surfaceId must be
                        // positive, so neither case triggers a lookup.
                        if (surfaceId > 0 && colName != string.Empty)
                        {
                            // Only the first matching field is taken, because of the break below.
                            // A name with no match on this surface is silently left out.
                            foreach (oSurfaceField ft in xData.GetTypedByCriteriaSpecific("recId",
                            typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + colName, "", "pal_", false))
                            {
                                ft.sequence = seq;
                                resultset.Add(ft);
                                break;
                            }
                        }
                    }
                }
                // Nothing is saved when no field matched. The success message and the panel
                // refresh appear only if SaveTypedCollection returns true.
                if (resultset.Count > 0)
                {
                    if (xData.SaveTypedCollection("recId", typeof(oSurfaceField), resultset, "pal_", false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "Layout was saved successfully.";

                        upSurface.Update();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds active field types ordered by recId, then calls ToggleFieldTypes so the editor groups
    /// match whatever type ends up selected.
    /// </summary>
    private void BindFieldTypes()
    {
        try
        {
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldType), "isActive", "1", "recId", "pal_", false);

            ddFieldTypes.DataSource = dt;
            ddFieldTypes.DataTextField = "surfaceFieldType";
            ddFieldTypes.DataValueField = "recId";
            ddFieldTypes.DataBind();

            // Must follow DataBind. ToggleFieldTypes parses ddFieldTypes.SelectedValue, and an
            // unbound list would make that parse throw.
            ToggleFieldTypes();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills ddParentFields with this surface's fields of the parent type that suits the type
    /// chosen in ddFieldTypes, ordered by sequence. The local surface object is replaced by
    /// SurfaceApp before use.
    /// </summary>
    private void BindParentFields()
    {
        oSurface surface = new oSurface();

        try
        {
            if (SurfaceApp != null)
            {
                surface = SurfaceApp;
                // Group is the default parent type, so any type other than Group lists Group
                // fields.
                int fieldTypeId = (int)pNums.FieldType.Group;

                // Parent candidates depend on the chosen type. A Group picks its parent from
                // Tab fields, and every other type picks from Group fields.
                if (int.Parse(ddFieldTypes.SelectedValue) == (int)pNums.FieldType.Group)
                    fieldTypeId = (int)pNums.FieldType.Tab;

                // The values are joined as "recId,typeId". This lookup does not filter on
                // isActive.
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surface.recId + "," + fieldTypeId, "sequence", "pal_", false);

                ddParentFields.DataSource = dt;
                ddParentFields.DataTextField = "surfaceFieldDisplay";
                ddParentFields.DataValueField = "recId";
                ddParentFields.DataBind();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds the picklist category dropdown and adds active picklist modules to ddModuleLookup.
    /// Both lists get a "select..." item with value "0" at index 0.
    /// </summary>
    private void BindLookupCategories()
    {
        try
        {
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory),
            "isActive", "1", "lookupCategory", "pal_", false);

            ddLookupCategory.DataSource = dt;
            ddLookupCategory.DataValueField = "recId";
            ddLookupCategory.DataTextField = "lookupCategory";
            ddLookupCategory.DataBind();
            // The placeholder is inserted after DataBind because binding replaces the list's
            // items.
            ddLookupCategory.Items.Insert(0, new ListItem("select...", "0"));

            DataTable _dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "isActive,isPicklist","1,1", "module", "pal_", false);
            // Module items use objectName as their value. That value is stored as relationalObject
            // in SaveFieldFormValues and matched back in PopulateFieldFormValues.
            foreach (DataRow _dr in _dt.Rows)
            {
                ddModuleLookup.Items.Add(new ListItem(
                    _dr["module"].ToString(), _dr["objectName"].ToString()
                ));
            }
            ddModuleLookup.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds active action types with a "0" placeholder first. ToggleFieldTypes treats
    /// SelectedIndex 0 as "no action type chosen".
    /// </summary>
    private void BindActionTypes()
    {
        try
        {
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceActionType),
            "isActive", "1", "recId", "pal_", false);

            ddActionTypes.DataSource = dt;
            ddActionTypes.DataTextField = "actionType";
            ddActionTypes.DataValueField = "recId";
            ddActionTypes.DataBind();

            ddActionTypes.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the active actions of one action type. The id is appended to the criteria value, so
    /// type 3 gives "1,3".
    /// </summary>
    private void BindActions(string actionTypeId)
    {
        try
        {
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceAction),
            "isActive,actionType", "1," + actionTypeId, "recId", "pal_", false);

            ddActions.DataSource = dt;
            ddActions.DataTextField = "action";
            ddActions.DataValueField = "recId";
            ddActions.DataBind();
            ddActions.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists active fields whose type matches fieldTypeIds as candidate action sources. The
    /// argument is one type id or several joined with "|", as in the Age case. No surfaceId
    /// criterion is passed, and no placeholder item is added.
    /// </summary>
    private void BindActionSource(string fieldTypeIds)
    {
        try
        {
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField),
            "isActive,surfaceFieldTypeId", "1,~()" + fieldTypeIds, "recId", "pal_", false);

            ddActionSource.DataSource = dt;
            ddActionSource.DataTextField = "surfaceFieldDisplay";
            ddActionSource.DataValueField = "recId";
            ddActionSource.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Offers sequence values 0 to 49. PopulateFieldFormValues adds a field's own value when it
    /// falls outside this range.
    /// </summary>
    private void BindSequence()
    {
        try
        {
            for (int i = 0; i < 50; i++)
                ddSequence.Items.Add(new ListItem(i.ToString(), i.ToString()));
        }
        catch (Exception ex)
        {
            exception.HandleException("Content:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }



    /// <summary>
    /// Loads a field into the editor. Every dropdown selection is first checked with FindByValue,
    /// because setting SelectedValue to a value not in the list throws. The related lists must
    /// already be bound, since several selections depend on them. The field is only read here, even
    /// though it is passed by ref.
    /// </summary>
    private void PopulateFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        try
        {
            //Load details
            chkActiveField.Checked = _SurfaceField.isActive;
            chkGridActive.Checked = _SurfaceField.isGrid;
            chkFilter.Checked = _SurfaceField.isFilter;
            chkRequired.Checked = _SurfaceField.required;
            chkIsAutoPostback.Checked = _SurfaceField.isAutoPostback;
            chkHiddenField.Checked = _SurfaceField.isHidden;
            chkHiddenWizzard.Checked = _SurfaceField.isHiddenFromWizzard;
            chkReadOnlyField.Checked = _SurfaceField.isReadOnly;
            chkUnique.Checked = _SurfaceField.isUnique;

            txtLength.Value = _SurfaceField.length.ToString();
            txtDisplay.Value = _SurfaceField.surfaceFieldDisplay;
            txtPlaceholder.Value = _SurfaceField.placeholder;

            // The type is selected before BindParentFields, because the parent list depends on the
            // selected type.
            if (ddFieldTypes.Items.FindByValue(_SurfaceField.surfaceFieldTypeId.ToString()) != null)
                ddFieldTypes.SelectedValue = _SurfaceField.surfaceFieldTypeId.ToString();

            //Bind Lookup Lists
            BindParentFields();

            // A stored sequence such as 75 is outside the bound range and is added as an item so
            // it can be selected.
            if (ddSequence.Items.FindByValue(_SurfaceField.sequence.ToString()) == null)
                ddSequence.Items.Add(_SurfaceField.sequence.ToString());
            ddSequence.SelectedValue = _SurfaceField.sequence.ToString();

            if (ddLookupCategory.Items.FindByValue(_SurfaceField.lookupCategory.ToString()) != null)
                ddLookupCategory.SelectedValue = _SurfaceField.lookupCategory.ToString();

            // relationalObject is matched only when non-empty, so fields without a module link
            // keep the placeholder.
            if(_SurfaceField.relationalObject.ToString().Length > 0 && ddModuleLookup.Items.FindByValue(_SurfaceField.relationalObject.ToString()) != null)
                ddModuleLookup.SelectedValue = _SurfaceField.relationalObject.ToString();
            

            if (_SurfaceField.parentId > 0)
                ddParentFields.SelectedValue = _SurfaceField.parentId.ToString();

            // relationalSurface holds a surface name (ddSurfaceApps values are names). When it
            // matches, that surface's fields are bound here, which must happen before
            // relationalFields is selected below.
            if (ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null)
            {
                if (ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null)
                    ddSurfaceApps.SelectedValue = _SurfaceField.relationalSurface;

                BindSurfaceAppFields(_SurfaceField.relationalSurface);
            }
            else
                ddSurfaceApps.SelectedValue = "0";

            if (ddSurfaceAppFields.Items.FindByValue(_SurfaceField.relationalFields) != null)
                ddSurfaceAppFields.SelectedValue = _SurfaceField.relationalFields;
            else
                ddSurfaceAppFields.SelectedValue = "0";

            // contentId is shared. A Content field reads it as a content recId, and a Composite
            // field reads it as a composite canvasId (the ddComposite value).
            if (_SurfaceField.contentId != 0)
            {
                if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Content)
                    ddContent.SelectedValue = _SurfaceField.contentId.ToString();

                if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Composite)
                    ddComposite.SelectedValue = _SurfaceField.contentId.ToString();

            }
            

            chkIsControlled.Checked = _SurfaceField.isControlled;

            // The controlled-value input is shown only for fields marked as controlled.
            if (chkIsControlled.Checked)
                controlledValue.Visible = true;
            else
                controlledValue.Visible = false;

            txtControlledValue.Value = _SurfaceField.controlledValue;
            txtControlText.Value = _SurfaceField.controlText;

            // Restores the action chain in dependency order: action type, then the actions of that
            // type, then the source list for the chosen action, then the stored source.
            if (ddActionTypes.Items.FindByValue(_SurfaceField.actionType.ToString()) != null)
            {
                ddActionTypes.SelectedValue = _SurfaceField.actionType.ToString();

                BindActions(_SurfaceField.actionType.ToString());
                actionGroup.Visible = true;

                if (ddActions.Items.FindByValue(_SurfaceField.action.ToString()) != null)
                {
                    ddActions.SelectedValue = _SurfaceField.action.ToString();

                    // categories: vat,age,gender,copy
                    switch (ddActions.SelectedItem.Text)
                    {
                        case "VAT":
                            BindActionSource(((int)pNums.FieldType.Image).ToString());
                            break;

                        case "Age":
                            BindActionSource(((int)pNums.FieldType.Date).ToString() + "|" + ((int)pNums.FieldType.Hidden).ToString());
                            break;

                        case "Gender":
                            BindActionSource(((int)pNums.FieldType.Hidden).ToString());
                            break;
                        case "Copy":
                            BindActionSource(ddFieldTypes.SelectedValue);
                            break;
                    }


                    // The source group is shown once an action is selected, even if the switch
                    // matched no case.
                    actionSourceGroup.Visible = true;

                    if (ddActionSource.Items.FindByValue(_SurfaceField.actionSource.ToString()) != null)
                        ddActionSource.SelectedValue = _SurfaceField.actionSource.ToString();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Writes the editor back into the field. Numeric inputs go through TryParse, so an empty or
    /// invalid entry becomes 0. It also derives surfaceFieldName from the type, the parent chain
    /// and the display text.
    /// </summary>
    private void SaveFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        try
        {
            //Load details
            _SurfaceField.isActive = chkActiveField.Checked;
            _SurfaceField.isFilter = chkFilter.Checked;
            _SurfaceField.isGrid = chkGridActive.Checked;
            _SurfaceField.required = chkRequired.Checked;
            _SurfaceField.isAutoPostback = chkIsAutoPostback.Checked;
            _SurfaceField.isHidden = chkHiddenField.Checked;
            _SurfaceField.isHiddenFromWizzard = chkHiddenWizzard.Checked;
            _SurfaceField.isReadOnly = chkReadOnlyField.Checked;
            _SurfaceField.isUnique = chkUnique.Checked;


            int length = 0;
            int.TryParse(txtLength.Value, out length);
            _SurfaceField.length = length;

            int parentId = 0;
            int.TryParse(ddParentFields.SelectedValue, out parentId);
            _SurfaceField.parentId = parentId;

            int sequence = 0;
            // Sequence is read from the item text. For items built in BindSequence or
            // PopulateFieldFormValues, the text equals the value.
            int.TryParse(ddSequence.SelectedItem.Text, out sequence);
            _SurfaceField.sequence = sequence;

            _SurfaceField.surfaceFieldDisplay = txtDisplay.Value;
            _SurfaceField.placeholder = txtPlaceholder.Value;

            int fieldTypeId = 0;
            int.TryParse(ddFieldTypes.SelectedValue, out fieldTypeId);
            _SurfaceField.surfaceFieldTypeId = fieldTypeId;


            // Only types other than Tab, Section and Group get the three-part name. Group
            // gets parent_display.
            if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.Tab).ToString() &&
                ddFieldTypes.SelectedValue != ((int)pNums.FieldType.Section).ToString())
            {
                // Types other than Tab, Section and Group get a three-part name: grandparent
                // display, parent display and the field's own display, each passed through
                // stripCharacters and with spaces removed. For example, a field "First Name" under
                // group "Contact" in tab "Details" would become Details_Contact_FirstName,
                // assuming stripCharacters keeps those letters.
                if (ddFieldTypes.SelectedValue != ((int)pNums.FieldType.Group).ToString())
                {
                    //for generating surfacefieldname attribute value
                    int parentIdNum = 0;
                    string parentName = string.Empty;

                    // The selected parent is loaded, then that parent's own parent. parentName
                    // ends up as the display of the last record found, and stays empty if there is
                    // none, in which case the name begins with "_".
                    if (ddParentFields.SelectedValue != string.Empty)
                    {
                        parentIdNum = Int32.Parse(ddParentFields.SelectedValue);
                        foreach (oSurfaceField sfField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", parentIdNum.ToString(), "", "pal_", false))
                        {
                            foreach (oSurfaceField sfField2 in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sfField.parentId.ToString(), "", "pal_", false))
                            {
                                parentName = sfField2.surfaceFieldDisplay;
                            }
                        }
                    }
                    // SelectedItem is null when the parent list is empty, so the null-conditional
                    // hands null to stripCharacters.
                    _SurfaceField.surfaceFieldName = utils.stripCharacters(parentName).Replace(" ", "") + "_" +
                    utils.stripCharacters(ddParentFields.SelectedItem?.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
                }
                else
                    _SurfaceField.surfaceFieldName = utils.stripCharacters(ddParentFields.SelectedItem?.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value).Replace(" ", "");
            }
            else
                _SurfaceField.surfaceFieldName = utils.stripCharacters(txtDisplay.Value).Replace(" ", "");


            // int.Parse is used rather than TryParse. The "0" placeholder parses as no category.
            _SurfaceField.lookupCategory = int.Parse(ddLookupCategory.SelectedValue);

            // Index 0 is the placeholder, so choosing it leaves the stored relationalObject
            // unchanged instead of clearing it.
            if(ddModuleLookup.SelectedIndex > 0)
                _SurfaceField.relationalObject = ddModuleLookup.SelectedValue;

            string relSurface = "";
            // relationalSurface is cleared for every type except Children and LookupRelates, but
            // relationalFields is always saved.
            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Children ||
            _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.LookupRelates)
                relSurface = ddSurfaceApps.SelectedValue;
            _SurfaceField.relationalSurface = relSurface;
            _SurfaceField.relationalFields = ddSurfaceAppFields.SelectedValue;

            // Only the branch for the saved type writes contentId, so Content and Composite each
            // read their own dropdown.
            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Content)
            {
                int contentId = 0;
                int.TryParse(ddContent.SelectedValue, out contentId);
                _SurfaceField.contentId = contentId;
            }

            // defaultToCurrent, isControlled/controlledValue and controlText are written only for
            // the types that show those inputs. For other types the stored values are left as they
            // were.
            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                _SurfaceField.defaultToCurrent = chkDefaultCurrent.Checked;

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Checkbox)
            {
                _SurfaceField.isControlled = chkIsControlled.Checked;
                _SurfaceField.controlledValue = txtControlledValue.Value;
            }

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.txtMultiple ||
            _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Button ||
            _SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Text)
                _SurfaceField.controlText = txtControlText.Value;

            if (_SurfaceField.surfaceFieldTypeId == (int)pNums.FieldType.Composite)
            {
                int contentId = 0;
                int.TryParse(ddComposite.SelectedValue, out contentId);
                _SurfaceField.contentId = contentId;
            }

            // The action values are written only when their dropdown has a selection. The "0"
            // placeholder is saved as 0.
            if (ddActionSource.SelectedValue != null && ddActionSource.SelectedValue != string.Empty)
                _SurfaceField.actionSource = Convert.ToInt32(ddActionSource.SelectedValue);
            if (ddActions.SelectedValue != null && ddActions.SelectedValue != string.Empty)
                _SurfaceField.action = Convert.ToInt32(ddActions.SelectedValue);
            if (ddActionTypes.SelectedValue != null && ddActionTypes.SelectedValue != string.Empty)
                _SurfaceField.actionType = Convert.ToInt32(ddActionTypes.SelectedValue);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Resets every editor group to its default visibility, then adjusts it for the selected field
    /// type. Types with no case below keep the defaults. The parent list is rebound during the
    /// reset, so switching type also changes the parent candidates.
    /// </summary>
    private void ToggleFieldTypes()
    {
        try
        {
            #region Toggle all off

            // Toggle Group for each field type (inputs/toggles)
            lookupGroup.Visible = false;
            moduleLookupGroup.Visible = false;
            validationGroup.Visible = true;
            lengthGroup.Visible = true;
            surfaceApp.Visible = false;
            surfaceAppFields.Visible = false;
            content.Visible = false;
            defaultDateCurrent.Visible = false;
            isControlled.Visible = false;
            controlledValue.Visible = false;
            controlText.Visible = false;
            isAutoPostback.Visible = false;
            parentGroup.Visible = true;
            // Rebinding here keeps ddParentFields in step with the type, for example Tab fields
            // for a Group and Group fields for anything else.
            BindParentFields();
            chkGridActive.Visible = true;
            chkFilter.Visible = true;
            chkHiddenField.Visible = true;
            chkHiddenWizzard.Visible = false;
            chkReadOnlyField.Visible = true;
            placeholderGroup.Visible = false;
            compositeGroup.Visible = false;
            chkUnique.Visible = false;

            // The action groups open step by step. The action list appears only after an action
            // type is chosen, and the source list only after an action is chosen (index 0 is the
            // placeholder in both).
            actionTypeGroup.Visible = true;
            if (ddActionTypes.SelectedIndex > 0)
            {
                actionGroup.Visible = true;
                if (ddActions.SelectedIndex > 0)
                    actionSourceGroup.Visible = true;
            }

            #endregion

            // The parsed dropdown value is mapped onto pNums.FieldType. A value not defined in the
            // enum matches no case and keeps the defaults.
            pNums.FieldType enumFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), int.Parse(ddFieldTypes.SelectedValue));

            switch (enumFieldType)
            {
                // A Tab has no parent and no validation, length, grid, filter or action options.
                // It is the only type that shows the hide-from-wizard checkbox.
                case pNums.FieldType.Tab:
                    parentGroup.Visible = false;
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkHiddenField.Visible = false;
                    chkReadOnlyField.Visible = true;
                    chkHiddenWizzard.Visible = true;
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;

                // A Group keeps the parent selector visible because Groups are placed under Tabs.
                case pNums.FieldType.Group:
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkHiddenField.Visible = true;
                    chkReadOnlyField.Visible = false;
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;

                case pNums.FieldType.Hidden:
                    isAutoPostback.Visible = true;
                    placeholderGroup.Visible = true;
                    chkUnique.Visible = true;
                    break;

                case pNums.FieldType.Checkbox:
                    isAutoPostback.Visible = true;
                    isControlled.Visible = true;

                    // As in PopulateFieldFormValues, the controlled value appears only while the
                    // controlled box is checked.
                    if (chkIsControlled.Checked)
                        controlledValue.Visible = true;
                    chkUnique.Visible = true;
                    break;

                case pNums.FieldType.Image:
                    isAutoPostback.Visible = true;
                    break;

                // DropDown, RadioButtonList and CheckBoxList share lookupGroup and only change its
                // label. Only DropDown also offers the module lookup.
                case pNums.FieldType.DropDown:
                    lookupGroup.Visible = true;
                    moduleLookupGroup.Visible = true;
                    lblLookupCat.Text = "Picklist Category";
                    lengthGroup.Visible = false;
                    isAutoPostback.Visible = true;
                    break;

                case pNums.FieldType.Date:
                    isAutoPostback.Visible = true;
                    lengthGroup.Visible = false;
                    defaultDateCurrent.Visible = true;
                    break;

                case pNums.FieldType.Button:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    isAutoPostback.Visible = true;
                    break;

                case pNums.FieldType.RadioButtonList:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "RadioButtonList Category";
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.txtMultiple:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    validationGroup.Visible = false;
                    break;

                // Children shows just the surface picker, while LookupRelates below also shows
                // that surface's fields. These are the two types for which SaveFieldFormValues
                // keeps relationalSurface.
                case pNums.FieldType.Children:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    validationGroup.Visible = false;
                    break;

                case pNums.FieldType.Number:
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.LookupRelates:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    surfaceAppFields.Visible = true;
                    validationGroup.Visible = false;
                    break;

                // Content and Composite each show their own picker, and both pickers feed
                // contentId when saving.
                case pNums.FieldType.Content:
                    content.Visible = true;
                    lengthGroup.Visible = false;
                    validationGroup.Visible = false;
                    break;

                case pNums.FieldType.Map:
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.Placeholder:
                    isAutoPostback.Visible = false;
                    placeholderGroup.Visible = true;
                    break;

                case pNums.FieldType.Address:
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.Currency:
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.Text:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    break;

                case pNums.FieldType.Composite:
                    lengthGroup.Visible = false;
                    compositeGroup.Visible = true;
                    break;

                case pNums.FieldType.CheckBoxList:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "CheckboxList Category";
                    lengthGroup.Visible = false;
                    break;

                case pNums.FieldType.Slug:
                    lengthGroup.Visible = false;
                    break;

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Surface items use the surface name as their value, so relationalSurface stores a name, not a
    /// recId. The field list starts with only its placeholder until a surface is chosen.
    /// </summary>
    private void BindSurfaceApps()
    {
        try
        {
            ArrayList alSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "isActive", "1", "surface", "pal_", false);
            ddSurfaceApps.DataSource = alSurfaces;
            ddSurfaceApps.DataTextField = "surface";
            ddSurfaceApps.DataValueField = "name";
            ddSurfaceApps.DataBind();
            ddSurfaceApps.Items.Insert(0, new ListItem("Select Surface", "0"));

            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Finds surfaces by name and binds the active fields of each match, keyed by recId. Because
    /// DataBind replaces the items, the last match wins. The placeholder is inserted afterwards so
    /// it stays first.
    /// </summary>
    private void BindSurfaceAppFields(string surfaceName)
    {
        try
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceName, "", "pal_", false))
            {
                ArrayList alFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive",
                surface.recId + ",1", "", "pal_", false);
                
                ddSurfaceAppFields.DataSource = alFields;
                ddSurfaceAppFields.DataTextField = "surfaceFieldDisplay";
                ddSurfaceAppFields.DataValueField = "recId";
                ddSurfaceAppFields.DataBind();
            }

            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds active content items by title with recId values and a "0" placeholder.
    /// PopulateFieldFormValues selects from this list for Content fields.
    /// </summary>
    private void BindContent()
    {
        try
        {
            ArrayList alContents = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "title", "pal_", false);
            ddContent.DataSource = alContents;
            ddContent.DataTextField = "title";
            ddContent.DataValueField = "recId";
            ddContent.DataBind();
            ddContent.Items.Insert(0, new ListItem("Select Content", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Empty criteria bring back every composite, ordered by name. Values are canvasId, and that is
    /// what is stored in contentId.
    /// </summary>
    private void BindComposite()
    {
        try
        {
            ArrayList alComposites = xData.GetTypedByCriteriaSpecific("recId", typeof(oComposite), "", "", "composite", "pal_", false);
            ddComposite.DataSource = alComposites;
            ddComposite.DataTextField = "composite";
            ddComposite.DataValueField = "canvasId";
            ddComposite.DataBind();
            ddComposite.Items.Insert(0, new ListItem("Select Composite", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region "Events"

    /// <summary>
    /// Saves the layout as it is currently rendered in the form.
    /// </summary>
    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the designer for the page named by the "canvas-title" route value. It records which
    /// item to reopen inline: both the parent and the child ids for a child surface, otherwise just
    /// the item id.
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            string title = handler.GetRoutedData("canvas-title");

            if (IsChildSurface)
            {
                Session["Inline"] = ParentSurfaceItemId;
                Session["childInline"] = SurfaceAppItemId;
            }
            else
                Session["Inline"] = SurfaceAppItemId;
            Response.Redirect("/pages/" + title, false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Rebinds the categories after the picklist modal closes so that new categories appear, then
    /// refreshes the fields update panel.
    /// </summary>
    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            BindLookupCategories();

            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the categories and reloads the lookups control. The startup script reopens the
    /// picklist modal, whose element id is "modLoookups" plus the surface name. A null SurfaceApp
    /// throws here and leads to the error redirect.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            BindLookupCategories();
            surfaceLookups1.ReloadControl();

            upSurfaceFields.Update();
            //keep modal open
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the picklist modal with a client script. It uses the same script key as the
    /// category-close handler, so only one registration per key takes effect on a request.
    /// </summary>
    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the lookup-categories modal for this surface by its "modLookupCategories" + name
    /// element id.
    /// </summary>
    protected void btnLookCat_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myCatModal", "$('#modLookupCategories" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
