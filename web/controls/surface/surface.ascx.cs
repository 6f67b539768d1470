/*
 * Code-behind for a user control that lists the items of a configurable surface in a paged grid,
 * or in a list tied to a parent item for a child surface, and opens a chosen item in a view or
 * edit form. ReloadControl takes the page size from the surface's grid options, binds the grid
 * through BindSurfaceGrid, and then, unless persisting, picks which panel to show. BindSurfaceGrid
 * fills every Repeater in the grid panel from either a child-data stored procedure or a paged,
 * searchable query. When a child surface has no rows and its linking field is set to default to
 * current, it first copies existing child items onto the current parent. The user field is shared:
 * BindSurfaceGrid's non-child path loads it from the session, and ReloadControl reads it
 * afterwards to decide whether the field-design tools appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using HtmlControls = System.Web.UI.HtmlControls;

public partial class controls_surface_surface : ISurfaceBase
{
  #region Properties

  /// <summary>
  /// ASP.NET assigns these protected fields to the controls in the markup that have matching IDs,
  /// so a renamed markup ID leaves its field null.
  /// </summary>
  protected Label lblPanelHeading;
  protected LinkButton btnNew;
  protected LinkButton btnEdit;
  protected LinkButton lnkCompareView;
  protected LinkButton lnkGridView;
  protected LinkButton lnkRefresh;
  protected LinkButton lnkSave;
  protected LinkButton lnkBack;
  protected UpdatePanel upHeading;
  protected Label lblHiddenTabIndex;
  protected CheckBox chkToggleLayout;
  protected Button btnNewField;
  protected Label lblPipe1;
  protected Button btnGrid;
  protected Label lblPipe2;
  protected Button btnLookCat;
  /// <summary>
  /// Lists the page-size choices; ReloadControl selects the surface's configured paging count here
  /// when that value is one of the items.
  /// </summary>
  protected DropDownList ddSurfaceEntries;
  protected LinkButton btnPageBack;
  /// <summary>
  /// Holds the page number the user typed. BindSurfaceGrid reads it, clamps it and writes the
  /// corrected value back.
  /// </summary>
  protected HtmlControls.HtmlInputText txbPageNumber;
  protected Label lblPageCount;
  protected Label lblCount;
  protected LinkButton btnPageNext;
  protected HtmlControls.HtmlInputText txbSearchSurface;
  protected Button btnSearch;
  protected Panel pnlSurfaceGridFilter;
  protected Panel pnlSurfaceGrid;
  protected Panel pnlSurfaceCompare;
  protected ValidationSummary valSumSurface;
  protected Label lblResult;
  protected Panel pnlResult;
  protected DropDownList ddUserLink;
  protected Panel pnlUserLink;
  protected Button btnPrevious;
  protected Button btnCancelWizzard;
  protected Button btnNext;
  protected Button btnFinish;
  protected Panel pnlWizzardButtons;
  protected Button btnSave;
  protected LinkButton btnSaveBack;
  protected LinkButton btnSaveAndNew;
  protected LinkButton btnSaveDraft;
  protected Button btnCancel;
  protected Panel pnlFormButtons;
  protected Button btnSaveSingle;
  protected Panel pnlFormButtonsSingleItem;
  protected Panel pnlSurfaceForm;
  protected Button btnCancelView;
  protected Panel pnlSurfaceView;
  protected UpdatePanel upSurface;
  protected RadAsyncUpload radUpload;
  protected RadProgressManager radProgress;
  protected Panel pnlFiles;
  protected HiddenField hfFieldNameFile;
  protected Button btnCloseFileModal;
  protected UpdatePanel upAddFile;
  protected controls_admin_attachments files;
  protected controls_admin_notes notes;
  protected RadEditor radNewNote;
  protected RadAsyncUpload radUploadNotes;
  protected RadProgressManager radProgressNotes;
  protected Label lblNoteTypeCustom;
  protected DropDownList ddNoteCustom;
  protected HtmlControls.HtmlGenericControl divNoteCustom;
  protected Panel pnlNotes;
  protected HiddenField hfFieldNameNote;
  protected Button btnCancelNote;
  protected Button btnSaveNote;
  protected UpdatePanel upAddNote;
  protected controls_admin_imageUpload imageUpload;
  /// <summary>
  /// The controls from here to the field modal edit a surface field's definition. ReloadControl
  /// shows them only to user types above Staff.
  /// </summary>
  protected ValidationSummary valFieldEditSummary;
  protected Label lblResultSurfaceField;
  protected Panel pnlResultSurfaceField;
  protected Label lblDisplay;
  protected HtmlControls.HtmlInputText txtDisplay;
  protected RequiredFieldValidator reqFieldDisplay;
  protected Label lblType;
  protected DropDownList ddFieldTypes;
  protected Label lblActionTypes;
  protected DropDownList ddActionTypes;
  protected HtmlControls.HtmlGenericControl actionTypeGroup;
  protected Label lblAction;
  protected DropDownList ddActions;
  protected HtmlControls.HtmlGenericControl actionGroup;
  protected Label lblActionSource;
  protected DropDownList ddActionSource;
  protected HtmlControls.HtmlGenericControl actionSourceGroup;
  protected Label lblLookupCat;
  protected DropDownList ddLookupCategory;
  protected Button btnManagePicklists;
  protected HtmlControls.HtmlGenericControl lookupGroup;
  protected Label lblModuleLookup;
  protected DropDownList ddModuleLookup;
  protected HtmlControls.HtmlGenericControl moduleLookupGroup;
  protected Label lblContent;
  protected DropDownList ddContent;
  protected HtmlControls.HtmlGenericControl content;
  protected Label lblSurfaceApp;
  protected DropDownList ddSurfaceApps;
  protected HtmlControls.HtmlGenericControl surfaceApp;
  protected Label lblSurfaceAppField;
  protected DropDownList ddSurfaceAppFields;
  protected HtmlControls.HtmlGenericControl surfaceAppFields;
  protected Label lblValidation;
  protected CheckBox chkRequired;
  protected HtmlControls.HtmlGenericControl validationGroup;
  protected Label lblDefaultCurrent;
  protected CheckBox chkDefaultCurrent;
  protected HtmlControls.HtmlGenericControl defaultDateCurrent;
  protected Label lblIsAutoPostback;
  protected CheckBox chkIsAutoPostback;
  protected HtmlControls.HtmlGenericControl isAutoPostback;
  protected Label lblPlaceholder;
  protected HtmlControls.HtmlInputText txtPlaceholder;
  protected HtmlControls.HtmlGenericControl placeholderGroup;
  protected Label lblComposite;
  protected DropDownList ddComposite;
  protected HtmlControls.HtmlGenericControl compositeGroup;
  protected Label lblIsControlled;
  protected CheckBox chkIsControlled;
  protected HtmlControls.HtmlGenericControl isControlled;
  protected Label lblControlledValue;
  protected HtmlControls.HtmlInputText txtControlledValue;
  protected HtmlControls.HtmlGenericControl controlledValue;
  protected Label lblControlText;
  protected HtmlControls.HtmlInputText txtControlText;
  protected HtmlControls.HtmlGenericControl controlText;
  protected Label lblParent;
  protected DropDownList ddParentFields;
  protected HtmlControls.HtmlGenericControl parentGroup;
  protected Label lblSequence;
  protected DropDownList ddSequence;
  protected Label lblMaxLength;
  protected HtmlControls.HtmlInputText txtLength;
  protected HtmlControls.HtmlGenericControl lengthGroup;
  protected Label lblStatus;
  protected CheckBox chkActiveField;
  protected CheckBox chkHiddenField;
  protected CheckBox chkHiddenWizzard;
  protected CheckBox chkReadOnlyField;
  protected CheckBox chkGridActive;
  protected CheckBox chkFilter;
  protected CheckBox chkUnique;
  protected Button btnSaveSurfaceField;
  protected UpdatePanel upSurfaceFields;
  protected Panel pnlSurfaceFieldModal;
  protected controls_admin_surfaceLookups surfaceLookups1;
  protected Button btnClosePicklist;
  protected controls_admin_surfaceLookupCategories surfaceLookupCategories1;
  protected Button btnCloseCategory;
  protected controls_admin_surfaceGrids surfaceGrids1;
  protected Panel pnlParentSurfaceOptions;
  private const string surfacePath = "~/controls/surface/";
  private const string controlPath = "~/controls/";
  private const string tempPath = "~/upload/temp/";
  private bool mailSent;
  /// <summary>
  /// Current user. BindSurfaceGrid's non-child branch assigns it from the session, and
  /// ReloadControl reads it after that call.
  /// </summary>
  private oUser user;

  protected new DefaultProfile Profile
  {
    // Typed view of the request's profile; the new modifier hides the inherited untyped Profile
    // property.
    get { return (DefaultProfile)Context.Profile; }
  }

  #endregion

  #region Override Methods

  /**************************************************
	 * EVENT [ReloadControl]                          *
	 **************************************************/
  /// <summary>
  /// Reload control for modal
  /// </summary>
  public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
  {
    // Only an input: in the non-child path BindSurfaceGrid recomputes the start index from the
    // page-number box.
    int startIndex = 0;
    // Page size used when no grid option supplies a positive paging count.
    var maxRecords = 50;

    // Only the first grid-option row is examined, because every branch inside the loop ends with
    // break.
    foreach (
      oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceGridOptions),
                                                                               "surfaceId",
                                                                               SurfaceApp.recId.ToString())
      )
    {
      // A zero or negative paging count keeps the default of 50.
      if (gridOption.pagingCount <= 0)
      {
        break;
      }

      maxRecords = gridOption.pagingCount;

      // The paging count still sets maxRecords even when the dropdown lacks it. For example,
      // pagingCount 25 with items 10 and 50 gives 25 rows per page, and the dropdown keeps its
      // current selection.
      if (ddSurfaceEntries.Items.FindByValue(gridOption.pagingCount.ToString()) == null)
      {
        break;
      }

      ddSurfaceEntries.SelectedValue = gridOption.pagingCount.ToString();
      break;
    }

    // The grid is rebound before any panel choice, so its data stays current even when the form or
    // view is shown. The returned row count is not used here.
    BindSurfaceGrid(startIndex, maxRecords);

    // When persisting, only the grid is refreshed and whichever panel is visible stays as it is.
    if (!isPersisting)
    {
      // An existing item (positive recId) or a new one opens a detail panel; anything else falls
      // through to the grid.
      if (item.recId > 0 || isNew)
      {
        // GetHashCode on the enum yields its underlying integer, so this compares user type
        // numbers. Types numbered above Staff get the field-design tools and their dropdowns
        // bound.
        if (user.userType > pNums.UserType.Staff.GetHashCode())
        {
          BindFieldTypes();
          BindSequence();
          BindLookupCategories();
          BindSurfaceApps();
          BindContent();
          BindComposite();
          BindActionTypes();

          // Looked up inside the form panel and null-checked, so this code still runs if the form
          // has no such checkbox.
          var toggleLayout = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
          if (toggleLayout != null) toggleLayout.Visible = true;
          pnlSurfaceFieldModal.Visible = true;
        }
        else
        {
          // For lower user types, the layout toggle, the inline edit buttons and the
          // parent-surface options are all hidden or disabled.
          chkToggleLayout.Visible = false;
          EnableInlineButtons(false);
          pnlParentSurfaceOptions.Visible = false;
        }


        if (isView)
        {
          PopulateSurfaceView(item, false);
          TogglePanels("pnlSurfaceView");
        }
        else
        {
          PopulateSurfaceForm(item, isNew);
          // These two calls run only on the edit and new form path, after the form has been
          // populated; the view path skips them.
          CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
          SetPatientType("PatientType_PatientType_PatientType");
          TogglePanels("pnlSurfaceForm");
        }
      }
      else
      {
        // No item and not new, so the list is shown.
        TogglePanels("pnlSurfaceGrid");
      }
    }
  }

  #endregion

  #region Private Methods

  /* ~~~ Controls ~~~ */

  private int BindSurfaceGrid(int startIndex, int maxRecords)
  {
    // The count of bound rows. It stays 0 when SurfaceApp is null or the failure happens before
    // the data is read.
    var records = 0;
    try
    {
      if (SurfaceApp != null)
      {
        oSurface surface = SurfaceApp;
        // Starts empty, so the repeaters bind to no rows when the child branch finds no parent
        // item or no matching field.
        DataTable surfaceData = new DataTable();

        // Child Surface / Other
        if (IsChildSurface)
        {
          // A child surface without a parent item queries nothing and binds the empty table.
          if (ParentSurfaceItemId != 0)
          {
            // The search filter is hidden in child mode because the child query takes no search
            // term.
            pnlSurfaceGridFilter.Visible = false;
            foreach (
              oSurface surf in
                xData.GetTypedByCriteriaSpecific("recId", typeof (oSurface), "recId", SurfaceApp.recId.ToString()))
            {
              // Loads the parent surface's active fields of the Children type in sequence order.
              // The criteria values are comma-joined in the same order as the criteria names.
              foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId", ParentSurfaceId + ",1," + pNums.FieldType.Children.GetHashCode(),
                "sequence"))
              {
                // A parent field links to this child surface by naming it in relationalSurface.
                // Only the first match is used, because the break at the end of this block leaves
                // the loop.
                if (field.relationalSurface == surf.name)
                {
                  var rowLimit = 0;
                  // A non-numeric or empty relationalValues leaves rowLimit at 0, which skips the
                  // heading suffix below.
                  int.TryParse(field.relationalValues, out rowLimit);

                  // Setup Query
                  List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                  // These display names are the parameter names sent to sp_GetChildSurfaceData.
                  oDynamicParam p = new oDynamicParam();

                  p.paramDisplayName = "SurfaceID";
                  p.paramObject = SurfaceApp.recId;
                  dynamicParams.Add(p);

                  p = new oDynamicParam();
                  p.paramDisplayName = "ParentSurfaceItemId";
                  p.paramObject = ParentSurfaceItemId;
                  dynamicParams.Add(p);

                  p = new oDynamicParam();
                  p.paramDisplayName = "RowLimit";
                  p.paramObject = rowLimit;
                  dynamicParams.Add(p);


                  surfaceData = xData.GetTypedTableByProc("recId", typeof (oSurfaceFieldData),
                                                          "sp_GetChildSurfaceData", dynamicParams);

                  if (rowLimit > 0)
                  {
                    string appendLabel = " (Last " + rowLimit.ToString() + ")";

                    // The Contains check stops the suffix from stacking on every rebind. For
                    // example, "Visits" becomes "Visits (Last 3)" once and stays that way.
                    if (!lblPanelHeading.Text.Contains(appendLabel))
                      lblPanelHeading.Text = lblPanelHeading.Text + appendLabel;

                    // With a limit of 1 and exactly one row, the first column of that row is taken
                    // as the item id, and that item becomes the current SurfaceAppItem.
                    if (rowLimit == 1 && surfaceData.Rows.Count == 1)
                    {
                      foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceItem),
                                                                                          "recId",
                                                                                          surfaceData.Rows[0][0]
                                                                                                     .ToString()))
                      {
                        SurfaceAppItem = childItem;
                        break;
                      }
                    }
                  }

                  // No child rows for this parent, and the field asks to default to current, so
                  // matching items are copied onto this parent.
                  if (surfaceData.Rows.Count == 0 && field.defaultToCurrent)
                  {
                    var createdUser = 0;
                    // createdBy stays 0 when no user is in the session.
                    if (utils.verifySession("user")) createdUser = ((oUser) Session["user"]).recId;

                    // The child surface's field definitions are loaded once, so each copied value
                    // can be matched to its field by id.
                    ArrayList currentChildSurfaceFields = xData.GetTypedByCriteriaSpecific("recId",
                                                                                           typeof (oSurfaceField),
                                                                                           "surfaceId",
                                                                                           surf.recId.ToString());

                    List<oDynamicParam> childDynamicParams = new List<oDynamicParam>();
                    oDynamicParam childP = new oDynamicParam();

                    childP.paramDisplayName = "SurfaceID";
                    childP.paramObject = surf.recId;
                    childDynamicParams.Add(childP);

                    childP = new oDynamicParam();
                    childP.paramDisplayName = "ParentSurfaceItemId";
                    // Passing parent id 0 selects the source items that will be copied.
                    childP.paramObject = 0;
                    childDynamicParams.Add(childP);

                    foreach (
                      DataRow currentItemRow in
                        xData.GetTypedTableByProc("recId", typeof (oSurfaceFieldData), "sp_GetChildSurfaceData",
                                                  childDynamicParams).Rows)
                    {
                      string currentChildItemId = currentItemRow["itemID"].ToString();
                      oSurfaceItem newItem = new oSurfaceItem();
                      newItem.createdBy = createdUser;
                      newItem.dateCreated = DateTime.Now;
                      newItem.isActive = true;
                      newItem.isDeleted = false;
                      newItem.isWizardCompleted = false;
                      newItem.lastTabCompleted = 0;
                      newItem.surfaceId = surf.recId;
                      // The new item is saved first so its returned recId can be attached to the
                      // copied field values.
                      newItem.recId = xData.SaveTyped("recId", typeof (oSurfaceItem), newItem);

                      foreach (
                        oSurfaceFieldData currentChildItemData in
                          xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceFieldData), "surfaceItemId",
                                                           currentChildItemId))
                      {
                        // Each copied value has its recId cleared and is pointed at the new item
                        // before saving. The recId that SaveTyped returns is then stored on it.
                        currentChildItemData.recId = 0;
                        currentChildItemData.surfaceItemId = newItem.recId;
                        foreach (oSurfaceField currentChildItemField in currentChildSurfaceFields)
                        {
                          if (currentChildItemField.recId == currentChildItemData.surfaceFieldID)
                          {
                            // Only the value of the ParentSurfaceItemId field is rewritten to
                            // point at the current parent; all other values are copied as they
                            // are.
                            if (currentChildItemField.surfaceFieldName == "ParentSurfaceItemId")
                            {
                              currentChildItemData.surfaceFieldValueNum = ParentSurfaceItemId;
                            }
                            break;
                          }
                        }
                        currentChildItemData.recId = xData.SaveTyped("recId", typeof (oSurfaceFieldData),
                                                                     currentChildItemData);
                      }
                    }

                    // Queries again with the real parent id so the newly saved copies are what
                    // gets bound. This query sends no RowLimit parameter.
                    childDynamicParams = new List<oDynamicParam>();
                    childP = new oDynamicParam();

                    childP.paramDisplayName = "SurfaceID";
                    childP.paramObject = surf.recId;
                    childDynamicParams.Add(childP);

                    childP = new oDynamicParam();
                    childP.paramDisplayName = "ParentSurfaceItemId";
                    childP.paramObject = ParentSurfaceItemId;
                    childDynamicParams.Add(childP);

                    surfaceData = xData.GetTypedTableByProc("recId", typeof (oSurfaceFieldData), "sp_GetChildSurfaceData",
                                                            childDynamicParams);
                  }
                  break;
                }
              }
            }
          }
        }
        else
        {
          // Non-client users pass 0 here; a client passes their own id to both the count and the
          // paged query.
          int createdUserID = 0;
          // This is where the user field gets its value; without a session user it keeps whatever
          // value it already held.
          if (utils.verifySession("user")) user = (oUser)Session["user"];
          if (user.userType.Equals(pNums.UserType.Client.GetHashCode())) createdUserID = user.recId;

          // Get Total
          int count = xData.GetSurfaceDataCount(surface.recId, createdUserID,false);
          // Rounded up: 100 records at 50 per page gives 2 pages, and 120 records gives 3. The page
          // count is always at least 1, even when there are no records.
          lblPageCount.Text = Math.Max(1, (count + maxRecords - 1)/maxRecords).ToString();

          // Hide Pager based on Page Count
          if (lblPageCount.Text == "1")
          {
            btnPageBack.Enabled = false;
            btnPageNext.Enabled = false;
            txbPageNumber.Disabled = true;
          }
          else
          {
            btnPageBack.Enabled = true;
            btnPageNext.Enabled = true;
            txbPageNumber.Disabled = false;
          }

          lblCount.Text = count.ToString();
        
          var pageNumber = 1;
          // An empty box keeps page 1. Text that fails to parse sets pageNumber to 0, and the
          // branches below then use start index 0 and write "1" back to the box.
          if (txbPageNumber.Value != string.Empty) int.TryParse(txbPageNumber.Value, out pageNumber);

          // Clamps to the last page. For example, 120 records at 50 per page gives 3 pages; an
          // entered 5 becomes 3, so startIndex is (3 - 1) * 50 = 100.
          if (pageNumber > Int32.Parse(lblPageCount.Text))
          {
            pageNumber = Int32.Parse(lblPageCount.Text);
          }

          if(pageNumber > 0)
            startIndex = (pageNumber - 1)*maxRecords;
          else
            startIndex = 0;


          if(pageNumber > 0)
            txbPageNumber.Value = pageNumber.ToString();
          else
            txbPageNumber.Value = "1";


          // Get Surface Data
          var searchTerm = txbSearchSurface.Value;

          #region getData

          // The search term comes straight from the search box, together with the client filter
          // id.
          surfaceData = xData.GetSurfaceDataPaged(surface.recId, startIndex, maxRecords,
            "",
            searchTerm, createdUserID);
          #endregion
        }

        // Report total row count if ds is not null
        if (surfaceData != null) records = surfaceData.Rows.Count;

        // Use All Repeaters found
        foreach (Control control in pnlSurfaceGrid.Controls)
        {
          // This is an exact type check on the direct children of the grid panel only, so
          // subclasses of Repeater and nested repeaters are not bound.
          if (control.GetType() == typeof (Repeater))
          {
            Repeater repeater = (Repeater) control;
            repeater.DataSource = surfaceData;
            repeater.DataBind();
          }
        }
      }
    }
    catch (Exception ex)
    {
      // The error is logged with the method name. The redirect passes false, so the response is
      // not ended here and the method still returns records.
      exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
      Response.Redirect("/error", false);
    }

    return records;
  }
  #endregion
}
