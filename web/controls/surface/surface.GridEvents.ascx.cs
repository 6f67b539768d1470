/*
 * Event handlers for a surface user control: paging and search over the item grid, row actions
 * (new, edit, clone, view, remove), form save and cancel, inline row editing, compare dropdowns,
 * and change handlers on generated form fields. The handlers share page state through SurfaceApp,
 * SurfaceAppItem, SurfaceAppItemId and SurfaceAppGridEditTypeId, which are set when an item is
 * opened and reset when the user returns to the grid. Every grid rebind reads the page number from
 * txbPageNumber and the page size from ddSurfaceEntries, then calls BindSurfaceGrid. Records are
 * read and written through xData with the "pal_" prefix. Most handlers catch any exception, log it
 * with the method name and the session user, and redirect to /error.
 */
#region using
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using static framework_business.pNums;
using static framework_library.utils;
using static framework_library.webControlsExtensions;
using Telerik.Web.UI;
#endregion

public partial class controls_surface_surface : ISurfaceBase
{
	/// <summary>
	/// Moves forward one page. The count in lblCount is divided by the page size with integer
	/// division to get the last page index. For example, with a count of 45 and a page size of 10,
	/// the limit is 4: page 1 goes to 2, and page 5 stops because 4 &gt;= 4. BindSurfaceGrid
	/// receives the number read before the increment. A count of 0 or unreadable text does nothing.
	/// This handler has no try/catch, so a non-numeric page size throws out of it.
	/// </summary>
	protected void btnPageNext_Click(object sender, EventArgs e)
	{
		// get the total pages and the current page
		int totalPages = 0;
		int.TryParse(lblCount.Text, out totalPages);
		int pageNumber = 0;
		int.TryParse(txbPageNumber.Value, out pageNumber);
		int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
		if (totalPages > 0)
		{
			if (pageNumber > 1)
			{
				if ((pageNumber - 1) >= (totalPages / pageSize)) { return; }
				txbPageNumber.Value = (pageNumber + 1).ToString();
				BindSurfaceGrid(pageNumber, pageSize);
			}
			else
			{
				if (pageNumber <= (totalPages / pageSize))
				{
					txbPageNumber.Value = (pageNumber + 1).ToString();
					BindSurfaceGrid(pageNumber, pageSize);
				}
			}
		}
	}

	/// <summary>
	/// Moves back one page, but only from page 2 or above. The field is decremented and the grid is
	/// bound with the number read before the decrement.
	/// </summary>
	protected void btnPageBack_Click(object sender, EventArgs e)
	{
		int pageNumber = 0;
		int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
		int.TryParse(txbPageNumber.Value, out pageNumber);
		if (pageNumber > 1)
		{
			txbPageNumber.Value = (pageNumber - 1).ToString();
			BindSurfaceGrid(pageNumber, pageSize);
		}
	}

	/// <summary>
	/// Rebinds the grid at the current page and page size. A missing or unreadable page number is
	/// passed as 0.
	/// </summary>
	protected void btnSearch_Click(object sender, EventArgs e)
	{
		int pageNumber = 0;
		int.TryParse(txbPageNumber.Value, out pageNumber);
		int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
		BindSurfaceGrid(pageNumber, pageSize);
	}

	#region events
	/// <summary>
	/// Opens a blank item form, but only once a surface app is loaded. Otherwise the click is
	/// ignored.
	/// </summary>
	protected void btnNew_Click(object sender, EventArgs e)
	{
		try
		{
			if (SurfaceApp != null) { NewItem(); }
		}
		catch (Exception ex)
		{
			// Logs under the "surface:" tag with the reflected method name. Passing false to
			// Redirect lets the request finish instead of aborting the thread.
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Edits a grid row in place. The link must sit directly inside the repeater item, because its
	/// Parent is cast to RepeaterItem. The record id comes from CommandArgument, and ids of 0 or
	/// below are ignored.
	/// </summary>
	protected void lnkEdit_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				RepeaterItem rptrItem = (RepeaterItem)((LinkButton)sender).Parent;
				int id = int.Parse(((LinkButton)sender).CommandArgument);
				if (id > 0) { EditSurface(id, rptrItem); }
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Edits the item chosen in a compare column. The dropdown is found by rewriting the link's ID;
	/// for example, lnkEdit_1 becomes ddlCompare_1. EditSurface gets no repeater item, since there
	/// is no grid row here.
	/// </summary>
	protected void lnkEditCompare_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				string ddID = ((LinkButton)sender).ID.Replace("lnkEdit", "ddlCompare");
				if (pnlSurfaceView.FindControl(ddID) != null)
				{
					int id = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddID)).SelectedValue);
					EditSurface(id, null);
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Clones the record whose id is in CommandArgument, skipping ids of 0 or below.
	/// </summary>
	protected void lnkClone_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int id = int.Parse(((LinkButton)sender).CommandArgument);
				if (id > 0) { CloneSurface(id); }
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Clones the item selected in the compare dropdown that pairs with this link. The pairing uses
	/// the same ID rewrite as lnkEditCompare_Click.
	/// </summary>
	protected void lnkCloneCompare_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				string ddID = ((LinkButton)sender).ID.Replace("lnkClone", "ddlCompare");
				if (pnlSurfaceView.FindControl(ddID) != null)
				{
					int id = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddID)).SelectedValue);
					CloneSurface(id);
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Loads the record by recId into the edit form and makes it the current item. The tab memory
	/// is cleared so the form opens on its default tab. The age and patient type fields are then
	/// derived from the loaded values.
	/// </summary>
	protected void btnViewEdit_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int id = int.Parse(((LinkButton)sender).CommandArgument);
				if (id > 0)
				{
					foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false))
					{
						SurfaceAppItem = surfaceItem;
						SurfaceAppItemId = surfaceItem.recId;
						ActiveTabPanel = string.Empty;
						PopulateSurfaceForm(surfaceItem, false);
						CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age"); // the group every other call names
						SetPatientType("PatientType_PatientType_PatientType");
						// In wizard mode the form steps with Next, so Finish stays hidden until
						// later.
						if (SurfaceApp.isWizzard) { btnFinish.Visible = false; btnNext.Visible = true; }
						TogglePanels("pnlSurfaceForm");
						// The modal id is built from the app name, so each surface on a page opens
						// its own modal.
						if (SurfaceApp.isModal) { ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true); }
					}
				}
			}
            // Runs even when no record matched, so the update panel always refreshes.
            upSurface.Update();
        }
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Opens the read-only view for a record. Wizard mode is switched off on the shared SurfaceApp,
	/// so it stays off for later handlers on this app.
	/// </summary>
	protected void lnkView_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int id = int.Parse(((LinkButton)sender).CommandArgument);
				if (id > 0)
				{
					foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false))
					{
						SurfaceAppItem = surfaceItem;
						SurfaceAppItemId = surfaceItem.recId;
						ActiveTabPanel = string.Empty;
						SurfaceApp.isWizzard = false;
						PopulateSurfaceView(surfaceItem, false);
						TogglePanels("pnlSurfaceView");
						if (SurfaceApp.isModal) { ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceViewModal", "$('#modSurfaceView" + SurfaceApp.name + "').modal();", true); }
					}
                    // Looked up as dynamic, so ReloadControl is bound at run time. A control
                    // without that method throws, and the exception is caught below.
                    dynamic enquiryUC = this.FindControl("enquiryUC");
                    if (enquiryUC != null)
                    {
                        oUser sessionUser = new oUser();
                        // Falls back to an empty oUser when no user is in session.
                        if (verifySession("user")) { sessionUser = (oUser)Session["user"]; }
                        var keyfield="";
                        // Takes the first active Note-type field of this surface. If there is
                        // none, the session key is set to an empty string.
                        foreach (object o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)FieldType.Note + ",1", "", "pal_", false))
                        {
                            keyfield = ((oSurfaceField)o).surfaceFieldName;
                            break;
                        }
                        // These session values must be set before ReloadControl so the embedded
                        // enquiry control can read them.
                        Session["noteSurfaceFieldName"] = keyfield;
                        Session["account"] = xDebtors.SetAccountItem(id, SurfaceApp.recId, sessionUser);
                        Session["loadType"] = "Embedded";
                        enquiryUC.ReloadControl();
                    }
                }
            }
        }
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Soft-deletes a record by setting isDeleted. Child records go first: a child is any item
	/// whose ParentSurfaceItemId field data holds this id as a numeric value. The update results
	/// for the children are not checked.
	/// </summary>
	protected void lnkRemove_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				int id = int.Parse(((LinkButton)sender).CommandArgument);
				foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false))
				{
					foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", (surfaceField.recId + "," + id.ToString()), "", "pal_", false))
					{
						foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceFieldData.surfaceItemId.ToString(), "", "pal_", false))
						{
							surfaceItem.isDeleted = true;
							xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false);
						}
					}
				}
				// The grid is rebound and the success message shown only when the update of the
				// item itself returns true.
				foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", id.ToString(), "", "pal_", false))
				{
					surfaceItem.isDeleted = true;
					if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
					{
						// get the total pages and the current page
						int pageNumber = 0;
						int.TryParse(txbPageNumber.Value, out pageNumber);
						int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
						BindSurfaceGrid(pageNumber, pageSize);
						pnlResult.Visible = true;
						lblResult.Text = "the selected item was deleted successfully.";
					}
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Leaves the form without saving and resets the current item and the grid edit mode.
	/// Comparable apps return to the compare panel with rebuilt dropdowns, and all other apps
	/// return to the grid.
	/// </summary>
	protected void btnCancel_Click(object sender, EventArgs e)
	{
		try
		{
			// clean shut the copy
			SurfaceAppItem = null;
			SurfaceAppItemId = 0;
			SurfaceAppGridEditTypeId = 0;
			if (SurfaceApp.isComparable) { BindCompareDropdowns(SurfaceApp, ""); lnkGridView.Visible = true; TogglePanels("pnlSurfaceCompare"); }
			else { TogglePanels("pnlSurfaceGrid"); }
			if (SurfaceApp.isModal) { ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true); }
			upSurface.Update();
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Saves the form. The sender's ID decides both draft mode and where the user lands next. If
	/// PerformSave returns false, nothing else runs and the form stays as it is.
	/// </summary>
	protected void btnSave_Click(object sender, EventArgs e)
	{
		try
		{
			Control ctl = (Control)sender;
			if (ctl == null) { return; }
			// Only btnSaveDraft saves as a draft. btnSaveBack saves normally but returns to the
			// grid in the same way.
			if (PerformSave(false, (ctl.ID == "btnSaveDraft")))
			{
				pnlResult.Visible = true;
				// what button was clicked
				if (ctl.ID == "btnSaveBack" || ctl.ID == "btnSaveDraft")
				{
					SurfaceAppItem = null;
					SurfaceAppItemId = 0;
					SurfaceAppGridEditTypeId = 0;
					TogglePanels("pnlSurfaceGrid");
					if (SurfaceApp.isModal) { ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true); }
				}
				else if (ctl.ID == "btnSaveAndNew")
				{
					NewItem();
				}
				else
				{
					// Any other save button keeps the form open. The modal is shown again and the
					// active tab is restored from the app's active Tab fields, ordered by
					// sequence.
					if (this.IsChildSurface) { upSurface.Update(); }
					if (SurfaceApp.isModal) { ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true); }
					ArrayList itemTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", (SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode()), "sequence", "pal_", false);
					MaintainActiveTab(itemTabs, false);
				}
                // On the sales canvas a ReloadContacts command bubbles up so parent controls can
                // refresh their contact lists.
                if (framework_business.handler.GetRoutedData("canvas-title") == "sales")
                {
                    var args = new CommandEventArgs("ReloadContacts", "");
                    this.RaiseBubbleEvent(null,args);
                }
                // Runs after every successful save, whichever button was used.
                PersistChildApp();
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Styles each data row as it binds. An ItemIndex of -1 marks header, footer and separator
	/// items, which are skipped.
	/// </summary>
	protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		try
		{
			if (e.Item.ItemIndex != -1)
			{
				// get the draft key
				HiddenField hfActive = (e.Item.FindControl("hfActive") as HiddenField);
				// A row whose hfActive is "False" is a draft. Every field label of the app gets
				// the draft class, and PopupPanel and LocationLink links are hidden. The field
				// list is queried once for each draft row.
				if (hfActive != null && hfActive.Value == "False" && SurfaceApp != null)
				{
					foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
					{
						Label lblText = (Label)e.Item.FindControl("lbl" + surfaceField.surfaceFieldName);
						if (lblText != null) { lblText.AddCssClass("draft"); }
						if (surfaceField.surfaceFieldTypeId == FieldType.PopupPanel.GetHashCode() || surfaceField.surfaceFieldTypeId == FieldType.LocationLink.GetHashCode())
						{
							LinkButton lnkLink = (LinkButton)e.Item.FindControl(surfaceField.surfaceFieldName);
							if (lnkLink != null) { lnkLink.Visible = false; }
						}
					}
				}
				Label lblStatus = (e.Item.FindControl("lblStatus") as Label);
				HiddenField hfStatus = (e.Item.FindControl("hfStatus") as HiddenField);
				if (lblStatus != null && hfStatus != null)
				{
					// Shows a check icon for "True" and a warning icon for "False". Any other
					// value leaves the label text unchanged.
					switch (hfStatus.Value)
					{
						case "True":
							lblStatus.Text = "<i class=\"fa fa-check-circle-o palette-edit\" aria-hidden=\"true\" data-toggle=\"tooltip\" title=\"Complete\"></i>";
							break;
						case "False":
							lblStatus.Text = "<i class=\"fa fa-exclamation-circle palette-back\" aria-hidden=\"true\" data-toggle=\"tooltip\" title=\"Not Complete\"></i>";
							break;
					}
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Saves an inline edit. In Grid edit mode, every row of the parent repeater is saved at once.
	/// Otherwise only the current item is saved from this row.
	/// </summary>
	protected void lnkSaveRow_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				RepeaterItem rptrItem = (RepeaterItem)((LinkButton)sender).Parent;
				oSurfaceItem surfaceItem = new oSurfaceItem();
				ArrayList surfaceFieldDataCollection = new ArrayList();
				if (SurfaceApp != null)
				{
					if (SurfaceAppGridEditTypeId == (int)SurfaceGridEditType.Grid) { SaveSurfaceGrid((Repeater)rptrItem.Parent, SurfaceApp.recId); }
					else if (SurfaceApp != null)
					{
						if (SurfaceAppItem != null)
						{
							surfaceItem = SurfaceAppItem;
							// SaveSurfaceRow fills the item and the field-data list by reference.
							// The field data is written only after the item update succeeds, and
							// then the row returns to read mode.
							SaveSurfaceRow(ref surfaceItem, ref surfaceFieldDataCollection, rptrItem);
							if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
							{
								xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataCollection, "pal_", false);
								SurfaceAppItem = surfaceItem;
								SurfaceAppItemId = surfaceItem.recId;
								ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rptrItem);
							}
						}
					}
					// Keeps the selected grid tab, then rebinds at the current page so the saved
					// values appear.
					if (rptrItem.Parent != null && rptrItem.Parent.GetType() == typeof(Repeater)) { KeepSelectedGridTab((Repeater)rptrItem.Parent); }
					int pageNumber = 0;
					int.TryParse(txbPageNumber.Value, out pageNumber);
					int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
					BindSurfaceGrid(pageNumber, pageSize);
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Discards an inline edit. In Grid edit mode, a rebind restores the stored values for all
	/// rows. Otherwise only the current item's row leaves edit mode, and the grid tab is kept.
	/// </summary>
	protected void lnkCancel_Click(object sender, EventArgs e)
	{
		try
		{
			if (sender.GetType() == typeof(LinkButton))
			{
				if (SurfaceAppGridEditTypeId == (int)SurfaceGridEditType.Grid)
				{
					int pageNumber = 0;
					int.TryParse(txbPageNumber.Value, out pageNumber);
					int pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
					BindSurfaceGrid(pageNumber, pageSize);
				}
				else
				{
					RepeaterItem rptrItem = (RepeaterItem)((LinkButton)sender).Parent;
					oSurfaceItem surfaceItem = new oSurfaceItem();
					if (SurfaceApp != null)
					{
						if (SurfaceAppItem != null)
						{
							surfaceItem = SurfaceAppItem;
							ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rptrItem);
						}
					}
					if (rptrItem.Parent.GetType() == typeof(Repeater)) { KeepSelectedGridTab((Repeater)rptrItem.Parent); }
				}
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Fills one compare column with the selected item. The column number is the single character
	/// after the first underscore in the ID; for example, ddlCompare_2 gives 2, and a column from
	/// 10 up would not parse as intended.
	/// </summary>
	protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
	{
		try
		{
			DropDownList ddlCompare = (DropDownList)sender;
			// get the truncate id out
			int compareId = Convert.ToInt32(ddlCompare.ID.Substring(ddlCompare.ID.IndexOf('_') + 1, 1));
			string surfacePageId = ddlCompare.SelectedValue;
			string targetContainer = "";
			// The length drop from removing "__" is twice the number of occurrences, so a drop
			// above 2 means two or more. For example, ddlCompare_1__x__Panel drops by 4 and gives
			// the target container Panel.
			if ((ddlCompare.ID.Length - ddlCompare.ID.Replace("__", "").Length) > 2) { targetContainer = ddlCompare.ID.Substring((ddlCompare.ID.LastIndexOf("__") + 2)); }
			// Only the first matching item is used.
			foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfacePageId, "", "pal_", false))
			{
				PopulateSurfaceCompareView(surfaceItem, compareId, targetContainer);
				break;
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Recomputes the fields that depend on this text box. Fields named like the box are matched
	/// first, then every field whose actionSource is that field's recId. This handler has no
	/// try/catch, and each dependent must be a TextBox that FindControl can reach, or the cast and
	/// the assignment throw.
	/// </summary>
	protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
	{
		TextBox tbElement = (TextBox)sender;
		// look for the configured fields
		foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", tbElement.ID, "", "pal_", false))
		{
			foreach (oSurfaceField ctlField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionSource", surfaceField.recId.ToString(), "", "pal_", false))
			{
				// controlField name
				string ctlFieldName = ctlField.surfaceFieldName;
				// get the action name
				int data = ctlField.action;
				string actionId = data.ToString();
				string formData = string.Empty; // default the content as an empty string
				// The continue statements inside the switch move on to the next action record. Any
				// action that does not set formData leaves the target text empty, including VAT
				// when the setup is not VAT registered.
				foreach (object o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionId, "", "pal_", false))
				{
					string actionName = ((oSurfaceAction)o).action;
					switch (actionName)
					{
						case "VAT":
							oSetup setup = framework_business.handler.ReturnSetup(false);
							// can we action this
							if (!setup.vatRegistered) { continue; }
							decimal formValue = 0;   // a cleared or non-numeric amount counts as 0
							decimal.TryParse(tbElement.Text, out formValue);
							// Applies the setup's VAT rate to the typed amount and formats the
							// result with two decimals.
							formData = CalculateVAT(setup.vatRate, formValue, false).ToString("N2");
							continue;
						case "Age":
							if (surfaceField.surfaceFieldTypeId == (int)FieldType.Date)
							{
								DateTime birthDate;   // a cleared or unreadable date gives age 0, as an empty ID number does
								DateTime.TryParse(tbElement.Text, out birthDate);
								data = framework_library.utils.CalculateAge(birthDate, null);
								formData = data.ToString();
							}
							else { data = framework_library.utils.CalculateAge(null, tbElement.Text); formData = data.ToString(); }
							continue;
						case "Gender": formData = formatGenderFromID(tbElement.Text).ToString(); continue;
					}
				}
				TextBox tbLink = (TextBox)this.FindControl(ctlFieldName);
				tbLink.Text = formData;
			}
		}
	}

	/// <summary>
	/// Enables the matching "reason" box when the chosen lookup asks for a reason. The box sits in
	/// the same parent, and its validator is found in the form as "req" plus the dropdown ID.
	/// </summary>
	protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
	{
		try
		{
			DropDownList ddlElement = (DropDownList)sender;
			string ddlName = ddlElement.ID;
			// check if there is a reason box related to the ddl
			if (ddlElement.Parent.FindControl("reason" + ddlName) != null)
			{
				TextBox tbReason = (TextBox)ddlElement.Parent.FindControl("reason" + ddlName);
				RequiredFieldValidator rqtbReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + ddlName);
				string val = ddlElement.SelectedItem.Value;
				// The value "0" means nothing is selected, so the reason box is disabled and
				// cleared.
				if (tbReason != null && val == "0") { tbReason.Enabled = false; tbReason.Text = ""; }
				else
				{
					foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", val, "", "pal_", false))
					{
						// Points the validator at the reason box so it becomes required, then
						// moves focus there.
						if (lookup.wantsReason) { tbReason.Enabled = true; if (rqtbReason != null) { rqtbReason.ControlToValidate = tbReason.ID; } tbReason.Focus(); }
						else { tbReason.Enabled = false; tbReason.Text = ""; }
					}
				}
			}
			// Patient type choices reapply the patient-type form rules.
			if (ddlElement.ID == "PatientType_PatientType_PatientType") { SetPatientType("PatientType_PatientType_PatientType"); }
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Shows or hides the injury-on-duty employer section to match this single checkbox.
	/// </summary>
	protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
	{
		try
		{
			CheckBox cbElement = (CheckBox)sender;
			// do we have a match where we need to toggle the visibility of another control ?
			if (cbElement.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
			{
				Control ctlVisibility = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty"); // the form's group (divf), as the radio list toggles it
				if (ctlVisibility != null) { ctlVisibility.Visible = cbElement.Checked; }
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	/// <summary>
	/// Each checkbox may have a companion text box named with a "Text" suffix. The box is enabled
	/// only while the checkbox is ticked and is cleared when it is unticked. The configured
	/// visibility toggles are then applied.
	/// </summary>
	protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if (sender is CheckBox)
			{
				CheckBox checkboxUsed = (CheckBox)sender;
				// do the text-box toggle handy
				TextBox txtboxUsed = (TextBox)checkboxUsed.Parent.FindControl(checkboxUsed.ID + "Text");
				if (txtboxUsed != null)
				{
					txtboxUsed.Enabled = checkboxUsed.Checked;
					if (!txtboxUsed.Enabled) { txtboxUsed.Text = ""; }
				}
				SetToggleViewActionVisibilityCheckboxList(checkboxUsed);
			}
		}
		catch (Exception ex)
		{
			exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}
	# endregion
}
