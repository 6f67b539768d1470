/*
 * Handles the actions on child rows of a surface grid and the notes and file attachments kept for
 * a surface item. Clone, remove, save and cancel each find their record through the clicked
 * LinkButton's CommandArgument and, where a row is needed, through its parent RepeaterItem. They
 * write through xData with the "pal_" prefix and then rebind the child grid. For notes and
 * attachments, the add buttons store their own id in hidden fields, and the upload and save
 * handlers store that id as the record's fieldName. The bind methods render the stored records as
 * HTML into placeholders named after each field. ViewState "newNote" links uploads made for a note
 * to the later save: the first upload creates the note, Save updates its caption and clears the
 * cache, and Cancel only clears it.
 */
using Telerik.Web.UI;

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Collections;
using System.Linq;
using System.Configuration;
using System.Text;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using System.Collections.Generic;
using System.Web;
using System.Reflection;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Clones from a compare dropdown. The dropdown id comes from the clicked link's id with
    /// "lnkClone" swapped for "ddlCompare", so "lnkCloneOrders" looks up "ddlCompareOrders". Each
    /// link must therefore be named after its dropdown. Replace swaps every occurrence of the text,
    /// not only the prefix.
    /// </summary>
    protected void lnkCloneCompareChild_Click(object sender, System.EventArgs e)
    {
        string ddlCompareId = ((LinkButton)sender).ID.Replace("lnkClone", "ddlCompare");
        // The lookup only searches under pnlSurfaceView. A dropdown that is not found makes the
        // click do nothing.
        if (pnlSurfaceView.FindControl(ddlCompareId) != null)
        {
            // The selected value is the record id to clone. EditChild gets no row (null) and the
            // clone flag set to true.
            int id = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlCompareId)).SelectedValue);
            this.EditChild(id, null, true);
        }
    }
    /// <summary>
    /// Clones one child row. CommandArgument holds the row's record id. The link's direct parent
    /// must be the RepeaterItem, because it is cast without a check and handed to EditChild with
    /// the clone flag set.
    /// </summary>
    protected void lnkCloneChild_Click(object sender, System.EventArgs e)
    {
        try
        {
            // This is an exact type check, so a subclass of LinkButton or any other sender is
            // ignored without a message.
            if (sender.GetType() == typeof(LinkButton))
            {
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                // Ids of zero or below are ignored.
                if (id > 0)
                {
                    RepeaterItem row = (RepeaterItem)((LinkButton)sender).Parent;
                    this.EditChild(id, row, true);

                }
            }
        }
        catch (Exception ex)
        {
            // Any failure goes to HandleException with the method name, the message and the
            // session user, and the browser is then sent to /error. This includes a non-numeric
            // CommandArgument rejected by int.Parse, or a parent that is not a RepeaterItem.
            // Passing false to Redirect ends the response without aborting the thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Removes a child row by setting isDeleted and updating the record, then rebinds the grid of
    /// the record's surface.
    /// </summary>
    protected void lnkRemoveChild_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                // Loads the records whose recId equals the CommandArgument. The loop body runs
                // once per match, and no match means nothing is changed or shown.
                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), string.Empty, "pal_", false))
                {
                    surfaceItem.isDeleted = true;

                    // The rebind and the success message only follow a successful update. A failed
                    // update leaves the grid and the result panel as they were.
                    if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                    {
                        this.BindChildGrid(surfaceItem.surfaceId);
                        this.pnlResult.Visible = true;
                        this.lblResult.Text = "the selected item was deleted successfully.";

                    }


                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves an edited child row. The record is reloaded by id, and the surface's grid options then
    /// pick the mode. Grid edit saves every row of the parent Repeater through SaveSurfaceGrid; any
    /// other mode saves only this row's inputs.
    /// </summary>
    protected void lnkSaveRowChild_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The row is taken before the mode is known because both branches need it. Grid
                // mode uses its Parent, the Repeater that holds all rows.
                RepeaterItem rowEdit = (RepeaterItem)((LinkButton)sender).Parent;
                oSurfaceItem childItem = new oSurfaceItem();
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                {
                    // Only the first record returned for the id is used; the break stops the loop
                    // after it.
                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), string.Empty, "pal_", false))
                    {
                        childItem = surfaceItem;
                        break;
                    }

                    // The body runs once per grid options record of the surface. With none,
                    // nothing is saved and the grid is not rebound; with several, the save and the
                    // rebind repeat for each.
                    foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), string.Empty, "pal_", false))
                    {
                        // The enum's GetHashCode serves as its number here, compared with the
                        // stored edit type id.
                        if (gridOptions.surfaceGridEditTypeId == pNums.SurfaceGridEditType.Grid.GetHashCode())
                        {
                            SaveSurfaceGrid((Repeater)rowEdit.Parent, childItem.surfaceId);
                        }
                        else
                        {
                            ArrayList fieldsData = new ArrayList();
                            // SaveSurfaceRow fills childItem from the row's inputs and collects
                            // the field values into fieldsData; both are passed by ref.
                            this.SaveSurfaceRow(ref childItem, ref fieldsData, rowEdit);
                            // The field values are saved only after the item update succeeds, and
                            // only then is the row switched out of edit mode.
                            if (xData.UpdateTyped("recId", childItem.recId.ToString(), typeof(oSurfaceItem), childItem, "pal_", false))
                            {
                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), fieldsData, "pal_", false);
                                this.ToggleRowEdit(childItem.recId, childItem, false, rowEdit);
                            }
                        }
                        // Runs in both modes, so the grid is redrawn from stored data after either
                        // kind of save.
                        this.BindChildGrid(childItem.surfaceId);
                    }

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Cancels editing a child row without saving. In Grid edit mode the whole grid is rebound from
    /// stored data, which drops the edits of every row. Otherwise only this row is switched back to
    /// display.
    /// </summary>
    protected void lnkCancelChild_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                oSurfaceItem childItem = new oSurfaceItem();
                int id = int.Parse(((LinkButton)sender).CommandArgument);
                if (id > 0)
                {
                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), string.Empty, "pal_", false))
                    {
                        childItem = surfaceItem;
                        break;
                    }
                    foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), string.Empty, "pal_", false))
                    {
                        if (gridOptions.surfaceGridEditTypeId == pNums.SurfaceGridEditType.Grid.GetHashCode())
                        {
                            BindChildGrid(childItem.surfaceId);
                        }
                        else
                        {
                            // The parent cast is only needed, and only done, in row mode.
                            RepeaterItem rowEdit = (RepeaterItem)((LinkButton)sender).Parent;

                            // The row is only toggled when a record was actually found for the id.
                            if (childItem.recId > 0)
                            {
                                this.ToggleRowEdit(childItem.recId, childItem, false, rowEdit);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens the notes modal for one entity. The entity id comes from the link's CommandArgument.
    /// When that is empty, non-numeric or zero, TryParse leaves 0 and the current item's id is used
    /// instead: CommandArgument "" with SurfaceAppItemId 42 gives entity 42.
    /// </summary>
    protected void btnNotes_Click(object sender, EventArgs e)
    {
        // Nothing happens without a loaded surface app, since its name forms the modal selector.
        if (SurfaceApp != null)
        {
            int entityId = 0;
            string btnID = string.Empty;
            // For a sender that is not exactly a LinkButton, btnID stays empty and only the
            // fallback id can apply.
            if (sender.GetType() == typeof(LinkButton))
            {
                int.TryParse(((LinkButton)sender).CommandArgument, out entityId);
                btnID = ((LinkButton)sender).ID;

            }
            if (entityId == 0)
            {
                if (SurfaceAppItemId > 0)
                    entityId = SurfaceAppItemId;
            }
            // When both sources give 0, for example on an item not yet saved, no modal opens.
            if (entityId > 0)
            {
                // These session values are written before ReloadControl is called on the control
                // with id "notes", so the reload runs with this module, entity and button id
                // already in session. That control must implement IControlBase for the cast to
                // succeed.
                Session["noteModuleId"] = pNums.Module.surfaceApp.GetHashCode();
                Session["noteEntityId"] = entityId;
                Session["fieldNameNote"] = btnID;

                ((IControlBase)this.FindControl("notes")).ReloadControl();
                // The selector is "#modNotes" plus the app name, so an app named "Orders" opens
                // "#modNotesOrders".
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNotesModal", "$('#modNotes" + SurfaceApp.name + "').modal();", true);

            }
        }
    }

    /// <summary>
    /// Follows the same flow as btnNotes_Click, but for the files modal. It writes the session keys
    /// moduleId, entityId and fieldNameFile before the control with id "files" reloads.
    /// </summary>
    protected void btnAttachments_Click(object sender, System.EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int entityId = 0;
            string btnID = string.Empty;
            if (sender.GetType() == typeof(LinkButton))
            {
                int.TryParse(((LinkButton)sender).CommandArgument, out entityId);
                btnID = ((LinkButton)sender).ID;

            }
            // As with notes, a missing or zero CommandArgument falls back to the current item's
            // id.
            if (entityId == 0)
            {
                if (SurfaceAppItemId > 0)
                    entityId = SurfaceAppItemId;
            }
            if (entityId > 0)
            {
                Session["moduleId"] = pNums.Module.surfaceApp.GetHashCode();
                Session["entityId"] = entityId;
                Session["fieldNameFile"] = btnID;

                ((IControlBase)this.FindControl("files")).ReloadControl();
                // Opens "#modFiles" plus the app name, for example "#modFilesOrders".
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalFiles", "$('#modFiles" + SurfaceApp.name + "').modal();", true);
            }
        }


    }

    /// <summary>
    /// Fills every notes placeholder of the current surface for one item. It reads this surface's
    /// active fields of the Notes type in sequence order. Each field's placeholder id is the field
    /// name plus "fNotes" for the form, or "vNotes" when isView is true, so field "Remarks" in view
    /// mode uses "RemarksvNotes".
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = false)
    {
        try
        {
            // The criteria values are joined with commas in the order of the listed columns:
            // surface id, active flag 1 and the Notes type number.
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", string.Concat(this.SurfaceApp.recId, ",1,", pNums.FieldType.Notes.GetHashCode()), "sequence", "pal_", false))
            {
                if (!isView)
                {
                    // Both the form and the view placeholders are looked up under pnlSurfaceForm.
                    // A placeholder that is not found, or an item id of 0 or less, skips that
                    // field and leaves its content as it was.
                    HtmlGenericControl targetPhFormNotes = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "fNotes");
                    if (targetPhFormNotes != null)
                    {
                        if (itemId > 0)
                            this.BindNotes(itemId, targetPhFormNotes);
                    }
                }
                else
                {
                    HtmlGenericControl targetPhViewNotes = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "vNotes");
                    if (targetPhViewNotes != null)
                    {
                        if (itemId > 0)
                            this.BindNotes(itemId, targetPhViewNotes);
                    }
                }


            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }

    }
    /// <summary>
    /// Works like BindSurfaceNotes but for Attachment fields, with placeholders named field name
    /// plus "fAttachments" or "vAttachments". BindAttachments strips that suffix again to get back
    /// the field name stored with each attachment.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = false)
    {
        try
        {
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", string.Concat(this.SurfaceApp.recId, ",1,", pNums.FieldType.Attachment.GetHashCode()), "sequence", "pal_", false))
            {
                if (!isView)
                {
                    HtmlGenericControl targetPhFormAttachments = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "fAttachments");
                    if (targetPhFormAttachments != null)
                    {
                        if (itemId > 0)
                            this.BindAttachments(itemId, targetPhFormAttachments);
                    }
                }
                else
                {
                    HtmlGenericControl targetPhViewAttachments = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + "vAttachments");
                    if (targetPhViewAttachments != null)
                    {
                        if (itemId > 0)
                            this.BindAttachments(itemId, targetPhViewAttachments);
                    }
                }


            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Returns an img src for a file's icon. The result is the icon Windows associates with the
    /// server file, encoded as a PNG data URI, or "/images/doc.png" when extraction fails.
    /// </summary>
    private string GetFileTypeImage(string fileLocation)
    {
        string iconFile = "/images/doc.png";
        try
        {


            // ExtractAssociatedIcon throws when the path does not exist, and the empty catch below
            // turns that into the default icon. A local path that does not match a stored file
            // therefore still renders, with the default image.
            var ico = System.Drawing.Icon.ExtractAssociatedIcon(fileLocation);
            if (ico != null)
            {

                System.Drawing.Image img = ico.ToBitmap();

                // Starts empty so the variable is set even if saving the bitmap fails part way.
                byte[] bitmapData = new byte[0];
                using (MemoryStream streampointer = new MemoryStream())
                {
                    img.Save(streampointer, System.Drawing.Imaging.ImageFormat.Png);
                    // ToArray still works on a closed MemoryStream, so closing before reading the
                    // bytes loses nothing.
                    streampointer.Close();
                    bitmapData = streampointer.ToArray();
                }
                img.Dispose();
                ico.Dispose();

                // Convert to base64.
                string base64String = Convert.ToBase64String(bitmapData, 0, bitmapData.Length);

                // Construct the image URL.
                iconFile = string.Format("data:image/png;base64,{0}", base64String);


            }
        }
        catch { }
        // The result is either the default path or a complete "data:image/png;base64," URI that
        // can go straight into an img src attribute.
        return iconFile;
    }


    /// <summary>
    /// Renders one item's attachments for one field as a Bootstrap list group inside parentControl.
    /// They come newest first, from the "dateSaved DESC" sort in the query. Files open in a new
    /// tab, while images open the #image-preview modal.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl)
    {
        try
        {
            handler.ReturnSetup(false);
            StringBuilder attLinks = new StringBuilder();
            // Recovers the field name from the placeholder id, so "DocsfAttachments" gives "Docs".
            // An attachment is only listed when its stored fieldName, which is the add button's id
            // at upload time, equals this text.
            string fieldNameCheck = parentControl.ID.Replace("fAttachments", "").Replace("vAttachments", "");
            // The criteria values follow the column order: module number, item id and field name,
            // for example the surfaceApp number, then "42", then "Docs".
            ArrayList theAttachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName", string.Concat(new object[]
				{
					pNums.Module.surfaceApp.GetHashCode(),
					",",
					itemId.ToString(),
					",",
					fieldNameCheck
				}), "dateSaved DESC", "pal_", false);
            // With no attachments the builder stays empty, and the assignment below then clears
            // any earlier list in the placeholder.
            if (theAttachments.Count > 0)
            {
                attLinks.AppendLine("<div class=\"list-group\">");
                foreach (oAttachment attachment in theAttachments)
                {
                    string userName = "";
                    // Each attachment looks up its own saving user. The name stays empty when no
                    // user record matches.
                    foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", attachment.userIdSaved.ToString(), string.Empty, "pal_", true))
                    {
                        userName = user.name;
                        break;
                    }

                    // Builds "(name - date)", which appears only as the image preview caption.
                    string userInfo = "(" + userName + " - " + utils.fixDate(attachment.dateSaved) +
                                      ")";
                    string localPath = "";
                    string webPath = "";
                    string aTag = "";
                    // Any type other than File is handled as an image.
                    if (attachment.typeId == pNums.AttachmentType.File.GetHashCode())
                    {

                        // Expects the file under upload/{folder}/file/, where
                        // radUpload_FileUploaded saves it. The web path puts the sourcePath stored
                        // at upload in front of the same relative path.
                        localPath = (Server.MapPath(string.Concat(new[]
                        {
                            "~/upload/",
                            attachment.folderName,
                            "/file/",
                            attachment.fileName
                        })));
                        webPath =
                            (attachment.sourcePath +
                                 string.Concat(new[] { "/upload/", attachment.folderName, "/file/", attachment.fileName }));
                        // When the file is not under file/, both paths drop that segment, so
                        // ".../surface/42/file/42_x.pdf" becomes ".../surface/42/42_x.pdf".
                        // Replace removes every occurrence, so a folder or file name containing
                        // that text changes as well.
                        if (!File.Exists(localPath))
                        {
                            localPath = localPath.Replace(Path.DirectorySeparatorChar + "file", "");
                            webPath = webPath.Replace("/file", "");

                        }

                        // The URL and the display text are encoded for attribute and element
                        // context. The icon src is inserted as GetFileTypeImage returns it.
                        aTag = "<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(webPath) + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(localPath) + "\" />" + HttpUtility.HtmlEncode(attachment.display) +
                               "</a>";
                    }
                    else
                    {

                        // Images are linked from the image/ folder without an existence check. A
                        // missing file only changes the icon to the default.
                        localPath = (Server.MapPath(string.Concat(new[]
                        {
                            "~/upload/",
                            attachment.folderName,
                            "/image/",
                            attachment.fileName
                        })));
                        webPath =
                            (attachment.sourcePath +
                                 string.Concat(new[] { "/upload/", attachment.folderName, "/image/", attachment.fileName }));
                        // The data-title, data-caption and data-image attributes carry what the
                        // preview modal shows, and href "#" keeps the click from navigating.
                        aTag = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\"" + HttpUtility.HtmlAttributeEncode(attachment.display) + "\" data-caption=\"" + HttpUtility.HtmlAttributeEncode(userInfo) + "\" data-target=\"#image-preview\" data-image=\"" + HttpUtility.HtmlAttributeEncode(webPath) + "\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(localPath) + "\" />" + HttpUtility.HtmlEncode(attachment.display) + "</a>";
                    }


                    attLinks.AppendLine(aTag);

                }
                attLinks.AppendLine("</div>");
            }
            // This is assigned even when empty, so a field with no attachments left shows nothing.
            parentControl.InnerHtml = attLinks.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Renders an item's notes as collapsible Bootstrap panels inside parentControl, newest first.
    /// Each panel shows an optional custom value, the caption and the note's own attachments.
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {
        try
        {
            // Cleared first, so an empty result or a failure part way does not leave an earlier
            // list in place.
            parentControl.InnerHtml = "";
            ArrayList noteList = new ArrayList();
            // Unlike the BindAttachments query, this one has no fieldName column. Every notes
            // placeholder of the item therefore receives the same notes of type Note.
            foreach (oNote item in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", string.Concat(new object[]{pNums.Module.surfaceApp.GetHashCode(),",",itemId.ToString(),",",pNums.NoteType.Note.GetHashCode()}), string.Empty, "pal_", false))
            {
                noteList.Add(item);
            }

            if (noteList != null)
            {
                if (noteList.Count > 0)
                {
                    // Sorting happens in memory by dateSaved descending, because the query passes
                    // no sort.
                    oNote[] notes = noteList.OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();


                    StringBuilder stb = new StringBuilder();
                    bool first = true;
                    foreach (oNote note in notes)
                    {
                        // Ids are built from the note's recId, so note 7 gives "divfNote7". The
                        // toggle link's href "#tog7" targets the collapse div with id "tog7".
                        stb.Append(@"<div style=""margin-bottom:5px"" class=""panel panel-success"" runat=""server"" id=""divfNote" + note.recId + @""" > ");
                        stb.AppendLine(@"<div style=""padding:0px 0px 0px 5px"" class=""panel-heading"">");
                        stb.AppendLine(HttpUtility.HtmlEncode(note.title));
                        stb.AppendLine(@"<a role=""button"" data-toggle=""collapse"" class=""pull-right"" data-parent=""#accordion"" ");
                        stb.AppendLine(@" href=""#tog" + note.recId + @""" aria-expanded=""true"" aria-controls=""tog" + note.recId + @""">");
                        stb.AppendLine(@"<span class=""glyphicon glyphicon-resize-vertical"" aria-hidden=""true""></span>");
                        stb.AppendLine(@"</a>");
                        stb.AppendLine(@"</div>");

                        // Only the first note, the newest one, gets "collapse in" and starts
                        // expanded; all the others start collapsed.
                        if (first)
                        {
                            stb.AppendLine(@"<div id=""tog" + note.recId + @""" class=""panel-collapse collapse in"" role=""tabpanel"" aria-labelledby=""headingOne"">");

                            first = false;
                        }
                        else
                            stb.AppendLine(@"<div id=""tog" + note.recId + @""" class=""panel-collapse collapse"" role=""tabpanel"" aria-labelledby=""headingOne"">");

                        stb.AppendLine(@"<div class=""panel-body"">");

                        stb.AppendLine("<div class=\"row\">");
                        stb.AppendLine("<div class=\"col-md-12\">");
                        stb.AppendLine("<div class=\"form-horizontal\">");

                        stb.AppendLine("<div class=\"row\">");
                        // The custom block appears for any value other than the empty string. Its
                        // label is the customItem of the note type found by the note's typeId.
                        if (note.customValue != string.Empty)
                        {
                            stb.AppendLine(@"<div style=""padding:0px 0px 0px 10px"">");
                            foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), string.Empty, "pal_", false))
                            {
                                stb.AppendLine("<b>" + HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                            }
                            stb.AppendLine(HttpUtility.HtmlEncode(note.customValue) + "</b></div>");
                        }
                        stb.AppendLine(@"<div style=""padding:0px 0px 0px 10px"">" + HttpUtility.HtmlEncode(note.caption) + "</div>");

                        // A note's files are stored under the notes module with the note's recId
                        // as entity, as radUploadNotes_FileUploaded writes them. No field filter
                        // applies here.
                        ArrayList theAttachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", string.Concat(new object[]
								{
									pNums.Module.notes.GetHashCode(),
									",",
									note.recId.ToString()
								}), string.Empty, "pal_", false);
                        if (theAttachments.Count > 0)
                        {
                            stb.AppendLine("<div class=\"list-group\">");
                            foreach (oAttachment attachment in theAttachments)
                            {
                                string userName = "";
                                foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", attachment.userIdSaved.ToString(), string.Empty, "pal_", true))
                                {
                                    userName = user.name;
                                    break;
                                }

                                string userInfo = "(" + userName + " - " + utils.fixDate(attachment.dateSaved) +
                                                  ")";
                                string localPath = "";
                                string webPath = "";
                                string aTag = "";
                                // The same path rules apply as in BindAttachments: files live in
                                // file/ with a fallback to the folder root, and images live in
                                // image/.
                                if (attachment.typeId == pNums.AttachmentType.File.GetHashCode())
                                {

                                    localPath = (Server.MapPath(string.Concat(new[]
                                    {
                                        "~/upload/",
                                        attachment.folderName,
                                        "/file/",
                                        attachment.fileName
                                    })));
                                    webPath =
                                        (attachment.sourcePath +
                                             string.Concat(new[] { "/upload/", attachment.folderName, "/file/", attachment.fileName }));
                                    // The fallback removes the file segment from both the local
                                    // and the web path, as in BindAttachments.
                                    if (!File.Exists(localPath))
                                    {
                                        localPath = localPath.Replace(Path.DirectorySeparatorChar + "file", "");
                                        webPath = webPath.Replace("/file", "");

                                    }

                                    aTag = "<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(webPath) + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(localPath) + "\" />" + HttpUtility.HtmlEncode(attachment.display) +
                                           "</a>";
                                }
                                else
                                {

                                    localPath = (Server.MapPath(string.Concat(new[]
                                    {
                                        "~/upload/",
                                        attachment.folderName,
                                        "/image/",
                                        attachment.fileName
                                    })));
                                    webPath =
                                        (attachment.sourcePath +
                                             string.Concat(new[] { "/upload/", attachment.folderName, "/image/", attachment.fileName }));
                                    // Image entries open the shared #image-preview modal, with the
                                    // uploader and date as caption.
                                    aTag = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\"" + HttpUtility.HtmlAttributeEncode(attachment.display) + "\" data-caption=\"" + HttpUtility.HtmlAttributeEncode(userInfo) + "\" data-target=\"#image-preview\" data-image=\"" + HttpUtility.HtmlAttributeEncode(webPath) + "\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(localPath) + "\" />" + HttpUtility.HtmlEncode(attachment.display) + "</a>";
                                }


                                stb.AppendLine(aTag);

                            }
                            stb.AppendLine("</div>");
                        }
                        // These seven closing tags end, innermost first, the row, form-horizontal,
                        // col-md-12, row, panel-body, collapse and outer panel divs opened for
                        // this note.
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                        stb.AppendLine("</div>");
                    }
                    // Assigned only when at least one note exists; otherwise the clearing at the
                    // start leaves the placeholder empty.
                    parentControl.InnerHtml = stb.ToString();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Prepares the add-file modal. The clicked button's id goes into hfFieldNameFile, and
    /// radUpload_FileUploaded stores it as each attachment's fieldName. It must therefore equal the
    /// field-name prefix of the attachment placeholders for uploads to be listed.
    /// </summary>
    protected void btnfAddFile_Click(object sender, System.EventArgs e)
    {
        string btnID = ((LinkButton)sender).ID;
        hfFieldNameFile.Value = btnID;

        // Both child app modals are scrolled to the top so the new modal is in view. Each script
        // has its own key, so all three register.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScroll", @" $(""#modChildApp"").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScrollSub", @" $(""#modChildAppSub"").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModal", "$('#modAddFile" + this.SurfaceApp.name + "').modal();", true);
        this.upAddFile.Update();
    }
    /// <summary>
    /// Resets the note form: custom label, hidden custom section and an empty editor. It then
    /// stores the clicked button's id in hfFieldNameNote, which becomes the fieldName of the note
    /// and of its attachments.
    /// </summary>
    protected void btnfAddNotes_Click(object sender, System.EventArgs e)
    {
        
        lblNoteTypeCustom.Text = string.Empty;
        divNoteCustom.Visible = false;
        radNewNote.Content = "";
        string btnID = ((LinkButton)sender).ID;
        hfFieldNameNote.Value = btnID;

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScroll", @" $(""#modChildApp"").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScrollSub", @" $(""#modChildAppSub"").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModal", "$('#modAddNote" + this.SurfaceApp.name + "').modal();", true);
        this.upAddNote.Update();
    }

    /// <summary>
    /// Stores one uploaded file as an attachment of the current item, for the field held in
    /// hfFieldNameFile. A session user is required. An item not yet saved is saved first through
    /// PerformSave, so the attachment has an entity id and a folder.
    /// </summary>
    protected void radUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();
        try
        {

            oUser user = new oUser();
            // Without a session user an alert is shown and nothing is stored.
            if (utils.verifySession("user"))
            {
                user = (oUser)Session["user"];

            }
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert",
                            "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // An item id of 0 means the item is not yet saved. If PerformSave fails, the upload is
            // dropped.
            if (this.SurfaceAppItemId == 0)
            {
                if (!this.PerformSave(false, false))
                    return;
            }
            int itemId = this.SurfaceAppItemId;
            attachment.entityId = itemId;
            attachment.fieldName = hfFieldNameFile.Value;
            attachment.moduleId = (int)pNums.Module.surfaceApp;
            attachment.isActive = true;
            // The MIME type decides storage. "image/png" or anything else starting with "image" is
            // an Image; "application/pdf" or any other type is a File.
            attachment.typeId = (e.File.ContentType.StartsWith("image"))
                ? pNums.AttachmentType.Image.GetHashCode()
                : pNums.AttachmentType.File.GetHashCode();
            // The folder is "surface/" plus the item id, for example "surface/42". Note
            // attachments of the same item use this folder too.
            string folderName = "surface/";
            folderName += itemId.ToString();
            attachment.folderName = folderName;
            int userId = user.recId;
            if (attachment.recId > 0)
            {
                attachment.userIdUpdated = userId;
                attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                attachment.userIdSaved = userId;
                attachment.dateSaved = DateTime.Now;
            }
            // For "report.final.pdf" on item 42, display is "report.final" and fileName is "42_"
            // plus nine random characters plus ".pdf". The random part keeps repeated uploads of
            // the same name apart.
            attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            attachment.fileName = attachment.entityId + "_" +
                                  utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);
            string imgFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "image/"));
            string thumbFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "thumb/"));
            string tempFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "temp/"));
            string fileFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "file/"));
            // All four subfolders are created up front, whatever the upload type.
            utils.validateFolder(imgFolderPath);
            utils.validateFolder(thumbFolderPath);
            utils.validateFolder(tempFolderPath);
            utils.validateFolder(fileFolderPath);
            // The WebAddy setting is stored with each attachment and placed in front of its links
            // at bind time.
            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];
            // An image is saved to temp/, cropped into thumb/ and resized into image/, the folder
            // BindAttachments links to. Other files go straight to file/.
            if (attachment.typeId == pNums.AttachmentType.Image.GetHashCode())
            {
                e.File.SaveAs(tempFolderPath + attachment.fileName);
                utils.ResizeCropImagePrecise((tempFolderPath + attachment.fileName), thumbFolderPath,
                    attachment.fileName, 383, 264, false);
                utils.ResizeImage((tempFolderPath + attachment.fileName), imgFolderPath, attachment.fileName, 400, true, true);
            }
            else
            {
                e.File.SaveAs(fileFolderPath + attachment.fileName);
            }
            if (attachment.recId > 0)
            {

                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                // SaveTyped returns the new recId, which is kept on the object.
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// After the file modal closes, the item's attachment placeholders are rebuilt, in view mode
    /// when the view panel is visible. An item id of 0 skips the rebuild.
    /// </summary>
    protected void btnCloseFileModal_Click(object sender, System.EventArgs e)
    {
        if (SurfaceAppItemId != 0)
            this.BindSurfaceAttachments(SurfaceAppItemId, this.pnlSurfaceView.Visible);
    }
    /// <summary>
    /// Stores a file uploaded while writing a note. The first upload creates the note from the
    /// current editor text and caches it in ViewState["newNote"], and later uploads reuse it, so
    /// every file picked before saving belongs to one note. btnSaveNote_Click then updates its
    /// caption and clears the cache.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();
        try
        {

            oUser user = new oUser();
            if (utils.verifySession("user"))
            {
                user = (oUser)Session["user"];

            }
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert",
                            "alert('No user login detected. Operation aborted.');", true);
                return;
            }
            oNote note = new oNote();
            // ViewState keeps the note across postbacks of this page, which requires oNote to be
            // serializable.
            if (this.ViewState["newNote"] == null)
            {
                if (SurfaceAppItemId == 0)
                {
                    if (!this.PerformSave(false, false))
                        return;
                }

                int itemId = this.SurfaceAppItemId;

                note.caption = radNewNote.Content;
                note.dateSaved = DateTime.Now;
                note.entityId = itemId;
                note.fieldName = hfFieldNameNote.Value;
                note.isActive = true;
                note.moduleId = pNums.Module.surfaceApp.GetHashCode();
                note.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                note.typeId = (int)pNums.NoteType.Note;
                note.userIdSaved = user.recId;
                // With no selection in ddNoteCustom, customValue keeps oNote's own default.
                if (ddNoteCustom.SelectedItem != null)
                {
                    note.customValue = ddNoteCustom.SelectedItem.Text;
                }
                note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                // Caching the note makes the next upload, and the save, reuse this record instead
                // of creating another.
                this.ViewState["newNote"] = note;
            }
            else
            {
                note = (oNote)this.ViewState["newNote"];
            }

            // The attachment points to the note, not the item: module notes with the note's recId,
            // which is what BindNotes queries.
            attachment.entityId = note.recId;
            attachment.fieldName = hfFieldNameNote.Value;
            attachment.moduleId = pNums.Module.notes.GetHashCode();
            attachment.isActive = true;

            attachment.typeId = (e.File.ContentType.StartsWith("image")) ? pNums.AttachmentType.Image.GetHashCode() : pNums.AttachmentType.File.GetHashCode();
            string folderName = "surface/";
            // The folder uses SurfaceAppItem.recId, for example "surface/42", the same folder as
            // the item's own uploads.
            folderName += this.SurfaceAppItem.recId.ToString();
            attachment.folderName = folderName;
            int userId = user.recId;
            if (attachment.recId > 0)
            {
                attachment.userIdUpdated = userId;
                attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                attachment.userIdSaved = userId;
                attachment.dateSaved = DateTime.Now;
            }
            attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);
            string imgFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "image/"));
            string thumbFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "thumb/"));
            string tempFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "temp/"));
            string fileFolderPath = (Server.MapPath("~/upload/" + attachment.folderName + "/" + "file/"));
            utils.validateFolder(imgFolderPath);
            utils.validateFolder(thumbFolderPath);
            utils.validateFolder(tempFolderPath);
            utils.validateFolder(fileFolderPath);
            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];
            // Unlike the item upload, the image is resized into image/ first, and the thumbnail is
            // cropped from that resized copy.
            if (attachment.typeId == pNums.AttachmentType.Image.GetHashCode())
            {
                e.File.SaveAs(tempFolderPath + attachment.fileName);
                utils.ResizeImage((tempFolderPath + attachment.fileName), imgFolderPath, attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise((imgFolderPath + attachment.fileName), thumbFolderPath, attachment.fileName, 383, 264, false);
            }
            else
            {
                e.File.SaveAs(fileFolderPath + attachment.fileName);
            }
            if (attachment.recId > 0)
            {
                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                // Each upload adds a separate attachment record tied to the same note.
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnCancelNote_Click(object sender, System.EventArgs e)
    {
        this.ViewState["newNote"] = null;   // the next note is a new one
        // A note already created by an upload stays stored with its files, so the rebind shows it.
        if (SurfaceAppItemId != 0)
            this.BindSurfaceNotes(SurfaceAppItemId, this.pnlSurfaceView.Visible);
    }

    /// <summary>
    /// Saves the note form. Without a cached note a new note is created, saving the item first if
    /// it is new. With a note created by an earlier upload, only its caption is updated, so the
    /// text and the files end up in one note.
    /// </summary>
    protected void btnSaveNote_Click(object sender, System.EventArgs e)
    {
        try
        {

            oUser user = new oUser();
            if (utils.verifySession("user"))
            {
                user = (oUser)Session["user"];

            }
            else
            {
                // Without a session user the browser goes to /home and nothing is saved.
                Response.Redirect("/home", false);
                return;
            }

            if (this.ViewState["newNote"] == null)
            {
                // PerformSave gives a new item its id before the note refers to it.
                if (this.SurfaceAppItemId == 0)
                {
                    if (!this.PerformSave(false, false))
                        return;
                }

                int itemId = this.SurfaceAppItemId;
                oNote newNoteItem = new oNote();
                newNoteItem.caption = radNewNote.Content;
                newNoteItem.dateSaved = DateTime.Now;
                newNoteItem.entityId = itemId;
                newNoteItem.isActive = true;
                newNoteItem.moduleId = pNums.Module.surfaceApp.GetHashCode();
                newNoteItem.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                newNoteItem.fieldName = hfFieldNameNote.Value;
                newNoteItem.typeId = (int)pNums.NoteType.Note;
                newNoteItem.userIdSaved = user.recId;
                if (ddNoteCustom.SelectedItem != null)
                    newNoteItem.customValue = ddNoteCustom.SelectedItem.Text;
                // The new note takes the field from hfFieldNameNote, set when the add button was
                // clicked.
                newNoteItem.recId = xData.SaveTyped("recId", typeof(oNote), newNoteItem, "pal_", false);
            }
            else
            {
                // the note saved with an upload takes the text as it is now
                oNote savedNote = (oNote)this.ViewState["newNote"];
                savedNote.caption = radNewNote.Content;
                xData.UpdateTyped("recId", savedNote.recId.ToString(), typeof(oNote), savedNote, "pal_", false);
                // Clearing the cache makes the next upload or save start a new note.
                this.ViewState["newNote"] = null;
            }

            // This uses SurfaceAppItemId again, which PerformSave may just have set for a new
            // item.
            this.BindSurfaceNotes(this.SurfaceAppItemId,pnlSurfaceView.Visible);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }
}
