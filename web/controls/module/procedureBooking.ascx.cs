/*
 * A surface control for booking procedures, plugged into the host through ReloadControl and
 * SaveControlData. The working list is a DataTable kept in Session["BookingProcedures"], with
 * columns id, procedureId, description and quantity, and it is shown in rptMacroProcedures.
 * BindMacroProcedures fills a dropdown with every procedure except codeType 3. LoadProcedures adds
 * one button for each codeType 3 procedure that is not non-surgical. Clicking such a button adds
 * the procedures listed in its macroProcedures, the dropdown adds single procedures, and the
 * remove link deletes one row. SaveForm replaces the stored bookings with the session table's
 * rows. A new item (id 0) has its rows saved unlinked under the user and also placed in
 * Session["PatientBookingItemsNotLinked"].
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;

public partial class controls_module_procedureBooking : System.Web.UI.UserControl, ISurfaceControlBase
{
    #region ISurfaceControlBase Members
    /// <summary>
    /// The dropdown must be bound before PopulateForm, because PopulateForm looks up each booking's
    /// description in it.
    /// </summary>
    public void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false)
    {
        try
        {
            BindMacroProcedures();
            LoadProcedures();

            // A new item (id 0) shows only the rows this user left unlinked, not other users' pending ones.
            int _userId = utils.verifySession("user") ? ((oUser)Session["user"]).recId : 0;
            // For an existing item, every booking with that surfaceItemId is loaded, whichever
            // user saved it.
            ArrayList _bookingList = controlFieldData.surfaceItemId == 0
                ? xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientProcedureBooking), "surfaceItemId,userIdSaved", "0," + _userId, "", "pal_")
                : xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientProcedureBooking), "surfaceItemId", controlFieldData.surfaceItemId.ToString(), "", "pal_");

            PopulateForm(_bookingList);
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            // Only surfaceItemId is used; nothing is written back through the ref parameter.
            SaveForm(_surfaceFieldData.surfaceItemId);
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Events
    /**********************************************************************
    ** Events
    ***********************************************************************/
    private void BindMacroProcedures()
    {
        try
        {
            // Cleared before rebinding, because both Page_Init and ReloadControl call this method
            // during a request.
            ddMacroProcedure.Items.Clear();
            ddMacroProcedure.ClearSelection();
            DataTable _tmpMacroProcedures = xData.GetDynamicTable("recId", typeof(oMedicalProcedure), "code", "pal_");
            //- Remove procedures with codeType 3
            for (int i = _tmpMacroProcedures.Rows.Count - 1; i >= 0; i--) if (_tmpMacroProcedures.Rows[i]["codeType"].ToString() == "3") _tmpMacroProcedures.Rows.RemoveAt(i);

            // A DataTable expression column. Code "12" and description "Knee" give "12 - Knee".
            // The "0005 -" style prefix checks in the click handlers depend on this format.
            _tmpMacroProcedures.Columns.Add(new DataColumn("TextField", Type.GetType("System.String"), "code + ' - ' + description"));
            ddMacroProcedure.DataSource = _tmpMacroProcedures;
            ddMacroProcedure.DataTextField = "TextField";// description
            ddMacroProcedure.DataValueField = "recId";
            ddMacroProcedure.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// The button ID ends in the procedure's recId, which btnProcedure_Click parses back to know
    /// which procedure was clicked.
    /// </summary>
    private HtmlGenericControl BuildProcedure(oMedicalProcedure procedure)
    {
        //- Set a each as a tab

        HtmlGenericControl _tab = new HtmlGenericControl();
        try
        {
            _tab.ID = "divProcedure" + procedure.recId.ToString();

            Button _tabBtn = new Button();
            _tabBtn.ID = "btnProcedure" + procedure.recId.ToString();
            string _description = procedure.description;
            // A non-empty abbreviation replaces the description as the button text.
            if (procedure.procedureAbbreviation != string.Empty) _description = procedure.procedureAbbreviation;
            _tabBtn.Text = _description;
            _tabBtn.Click += new EventHandler(btnProcedure_Click);
            _tabBtn.CssClass = "btn btn-default col-md-3 diagnosiscatbtn";
            HtmlGenericControl _divButton = new HtmlGenericControl();
            _divButton.ID = "divButton" + procedure.recId.ToString();
            _divButton.Attributes.Add("class", "col-md-12");
            _divButton.Controls.Add(_tabBtn);
            _tab.Controls.Add(_divButton);
        } 
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
        return _tab;
    }
    private void LoadProcedures()
    {
        try
        {
            divBooking.Controls.Clear();
            // Only codeType 3 procedures become buttons. These are the same ones
            // BindMacroProcedures leaves out of the dropdown.
            foreach (oMedicalProcedure _procedure in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalProcedure), "codeType","3","", "pal_")){

                if (_procedure.nonSurgical == false)
                {
                    divBooking.Controls.Add(BuildProcedure(_procedure));
                }

            };
       
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Turns stored bookings into the session table. Ids are positional (0, 1, 2, …), matching the
    /// numbering the other handlers keep. A procedure not found in the dropdown gets an empty
    /// description.
    /// </summary>
    private void PopulateForm(ArrayList bookingList)
    {
        try
        {
            DataTable _tmpMacroProcedures = new DataTable();
            _tmpMacroProcedures.Columns.Add("id");
            _tmpMacroProcedures.Columns.Add("procedureId");
            _tmpMacroProcedures.Columns.Add("description");
            _tmpMacroProcedures.Columns.Add("quantity");
            foreach (oMedicalPatientProcedureBooking _booking in bookingList)
            {
                string _description = "";
                if (ddMacroProcedure.Items.FindByValue(_booking.procedureId.ToString()) != null) _description = ddMacroProcedure.Items.FindByValue(_booking.procedureId.ToString()).Text;
                DataRow _newRow = _tmpMacroProcedures.NewRow();
                _newRow["id"] = _tmpMacroProcedures.Rows.Count;
                _newRow["procedureId"] = _booking.procedureId;
                _newRow["description"] = _description;
                _newRow["quantity"] = _booking.procedureQty;
                _tmpMacroProcedures.Rows.Add(_newRow);
            }
            rptMacroProcedures.DataSource = _tmpMacroProcedures; ;
            rptMacroProcedures.DataBind();

            // From here on, the add, remove and procedure-button handlers edit this table, and
            // SaveForm reads it.
            Session["BookingProcedures"] = _tmpMacroProcedures;
        }
        catch (Exception ex)
        {
            exception.HandleException("diagnosis:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    private void SaveForm(int surfaceItemId)
    {
        try
        {
            // Without the list in Session nothing is replaced. A new item (id 0) replaces only the
            // rows this user left unlinked, not other users' pending ones.
            if (!utils.verifySession("BookingProcedures")) return;
            int _userId = utils.verifySession("user") ? ((oUser)Session["user"]).recId : 0;
            // For a new item, this user's earlier unlinked rows are deleted first, so repeated
            // saves don't pile up pending rows.
            if (surfaceItemId == 0)
                foreach (oMedicalPatientProcedureBooking _pending in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientProcedureBooking), "surfaceItemId,userIdSaved", "0," + _userId, "", "pal_"))
                    xData.DeleteTyped("recId", _pending.recId.ToString(), typeof(oMedicalPatientProcedureBooking), "pal_");
            // For an existing item, all its bookings are deleted. Rows are re-inserted only if
            // DeleteTyped reports success. Id 0 skips that delete because the pending rows were
            // removed just above.
            if (surfaceItemId == 0 || xData.DeleteTyped("surfaceItemId", surfaceItemId.ToString(), typeof(oMedicalPatientProcedureBooking), "pal_"))
            {
                ArrayList _newList = new ArrayList();
                if (utils.verifySession("BookingProcedures"))
                {
                    DataTable _BookingProcedures = (DataTable)Session["BookingProcedures"];
                    if (_BookingProcedures != null)
                    {
                        foreach (DataRow _oneRow in _BookingProcedures.Rows)
                        {
                            //"id,procedureId,quantity"
                            int _procedureId = 0;
                            int.TryParse(_oneRow["procedureId"].ToString(), out _procedureId);
                            int _quantity = 0;
                            int.TryParse(_oneRow["quantity"].ToString(), out _quantity);

                            // Rows whose procedureId doesn't parse to a positive number are
                            // dropped. A quantity below 1 or one that won't parse is saved as 1,
                            // so "0" or "" become 1.
                            if (_procedureId>0){
                                
                                oMedicalPatientProcedureBooking _booking = new oMedicalPatientProcedureBooking();
                                _booking.dateSaved = DateTime.Now;                                
                                _booking.procedureId = _procedureId;
                                _booking.surfaceItemId = surfaceItemId;
                                int _loggedInUser = 0;
                                if (utils.verifySession("user")) _loggedInUser = ((oUser)Session["user"]).recId;                              
                                _booking.userIdSaved = _loggedInUser;
                                _booking.procedureQty = _quantity < 1 ? 1 : _quantity;
                                _booking.recId = xData.SaveTyped("recId", typeof(oMedicalPatientProcedureBooking), _booking, "pal_");
                                // Only unlinked rows are collected, each carrying the recId just
                                // returned by SaveTyped.
                                if (surfaceItemId == 0) _newList.Add(_booking);
                            }
                        }
                    }
                }
                // Set only when something was saved unlinked; otherwise the session key is left as
                // it was.
                if (_newList.Count > 0) Session["PatientBookingItemsNotLinked"] = _newList;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }

    #endregion

    /// <summary>
    /// The procedure buttons are created in code, so they are rebuilt here on every request.
    /// Without that, a postback from one of them would find no control to raise btnProcedure_Click.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        try
        {
            BindMacroProcedures();
            LoadProcedures();
        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Clicking a selected button only removes the "selected" class. Clicking an unselected one
    /// marks it and appends its listed procedures to the session table.
    /// </summary>
    protected void btnProcedure_Click(object sender, EventArgs e)
    {
        try
        {
            Button _btn = (Button)sender;
            if (_btn != null)
            {
                if (_btn.CssClass.Contains("selected")) _btn.RemoveCssClass("selected");
                else
                {
                    _btn.AddCssClass("selected");
                    int _id = 0;
                    // An ID of "btnProcedure17" gives 17. Anything that doesn't parse stays 0 and
                    // is ignored.
                    int.TryParse(_btn.ID.Replace("btnProcedure", ""), out _id);

                    if (_id > 0) {

                        DataTable _BookingProcedures = new DataTable();
                        if (utils.verifySession("BookingProcedures")) _BookingProcedures = (DataTable)Session["BookingProcedures"];

                        // A table from a new session has no columns yet, so the same four-column
                        // layout PopulateForm uses is added here.
                        if (_BookingProcedures.Columns.Count <= 0)
                        {
                            _BookingProcedures.Columns.Add("id");
                            _BookingProcedures.Columns.Add("procedureId");
                            _BookingProcedures.Columns.Add("description");
                            _BookingProcedures.Columns.Add("quantity");
                        }

                        foreach (oMedicalProcedure _procedure in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalProcedure), "recId", _id.ToString(), "", "pal_")){
                            
                            // Only codeType 3 procedures are expanded. The break after the inner
                            // loop means only the first returned procedure is ever used.
                            if (_procedure .codeType!=3)break;

                            // Entries have the form "procedureId|quantity", separated by commas.
                            // For example, "12|2,15|1" adds procedure 12 with quantity 2 and 15
                            // with quantity 1. An entry without "|", or starting with it, is
                            // skipped. The quantity text is stored as-is; SaveForm parses it.
                            foreach (string _oneMacroProcedure in _procedure.macroProcedures.Split(','))
                            {
                                int _separator = _oneMacroProcedure.IndexOf("|");
                                if (_separator > 0)
                                {
                                    string _procedureId = _oneMacroProcedure.Substring(0, _separator);
                                    string _quantity = _oneMacroProcedure.Substring(_separator + 1);

                                    string _description = "";
                                    if (ddMacroProcedure.Items.FindByValue(_procedureId) != null) _description = ddMacroProcedure.Items.FindByValue(_procedureId).Text;

                                    //If the procedure is a write procedure and exist, do not replicate as the sorter will order them in the subsequent procedures
                                    bool _found = false;
                                    // These prefixes compare the code part of the dropdown text
                                    // built as code + " - " + description. Only these codes are
                                    // kept to one row; other procedures are appended even if
                                    // already listed.
                                    if (
                                        (_description.StartsWith("0005 -") || 
                                        _description.StartsWith("0018 -") || 
                                        _description.StartsWith("0011 -") ||
                                        _description.StartsWith("0014 -") ||
                                        _description.StartsWith("0009 -") ||
                                        _description.StartsWith("0008 -")
                                        ))
                                    {
                                      foreach (DataRow _oneRow in _BookingProcedures.Rows)
                                      {
                                            //"id,procedureId,description,quantity"
                                            if (_oneRow["procedureId"].ToString() == _procedureId )
                                            {
                                                _found = true; break;
                                            }
                                      }
                                    }
                                    if (!_found)
                                    {
                                        DataRow _newRow = _BookingProcedures.NewRow();
                                        // Row count as id stays unique only because
                                        // lnkRemoveMacro_Click renumbers the remaining rows after
                                        // each removal.
                                        _newRow["id"] = _BookingProcedures.Rows.Count;
                                        _newRow["procedureId"] = _procedureId;
                                        _newRow["description"] = _description;
                                        _newRow["quantity"] = _quantity;
                                        _BookingProcedures.Rows.Add(_newRow);
                                    }
                                }
                            }
                            break;
                        }
                        Session["BookingProcedures"] = _BookingProcedures;

                        rptMacroProcedures.DataSource = _BookingProcedures;
                        rptMacroProcedures.DataBind();



                    }
                }
                
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds the dropdown's selected procedure to the session table with the quantity typed in
    /// txtMacroQty.
    /// </summary>
    protected void btnAddMacroProcedure_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddMacroProcedure.SelectedItem != null)
            {
                DataTable _BookingProcedures = new DataTable();
                if (utils.verifySession("BookingProcedures")) _BookingProcedures = (DataTable)Session["BookingProcedures"];

                if (_BookingProcedures.Columns.Count <= 0)
                {
                    _BookingProcedures.Columns.Add("id");
                    _BookingProcedures.Columns.Add("procedureId");
                    _BookingProcedures.Columns.Add("description");
                    _BookingProcedures.Columns.Add("quantity");
                }
                string _procedureId = ddMacroProcedure.SelectedItem.Value;
                string _description = ddMacroProcedure.SelectedItem.Text;
                int _quantity = 0;
                int.TryParse(txtMacroQty.Text, out _quantity);
                // A quantity of zero, a negative number or non-numeric text becomes 1. For
                // example, "abc" parses to 0 and is saved as 1.
                _quantity = _quantity <= 0 ? 1 : _quantity;

                //If the procedure is a write procedure and exist, do not replicate as the sorter will order them in the subsequent procedures                
                if ((_description.StartsWith("0005 -") || 
                    _description.StartsWith("0018 -") || 
                    _description.StartsWith("0011 -") ||
                    _description.StartsWith("0014 -") ||
                    _description.StartsWith("0009 -") ||
                    _description.StartsWith("0008 -")
                    ))
                {
                    if (!_description.StartsWith("0011 -")) _quantity = 1;//WCB's are forced to 1
                    bool _found = false;
                    // For these codes a procedure already in the list is not added again, and the
                    // existing row's quantity is left unchanged.
                    foreach (DataRow _oneRow in _BookingProcedures.Rows)
                    {
                        //"id,procedureId,description,quantity"
                        if (_oneRow["procedureId"].ToString() == _procedureId)
                        {
                            _found = true; break;
                        }                        
                    }
                    if (!_found)
                    {
                        DataRow _newRow = _BookingProcedures.NewRow();
                        _newRow["id"] = _BookingProcedures.Rows.Count;
                        _newRow["procedureId"] = _procedureId;
                        _newRow["description"] = _description;
                        _newRow["quantity"] = _quantity;
                        _BookingProcedures.Rows.Add(_newRow);
                    }
                }
                else
                {
                    // Other procedures are always appended, so the same one can appear on more
                    // than one row.
                    DataRow _newRow = _BookingProcedures.NewRow();
                    _newRow["id"] = _BookingProcedures.Rows.Count;
                    _newRow["procedureId"] = _procedureId;
                    _newRow["description"] = _description;
                    _newRow["quantity"] = _quantity;
                    _BookingProcedures.Rows.Add(_newRow);
                }

                Session["BookingProcedures"] = _BookingProcedures;
                rptMacroProcedures.DataSource = _BookingProcedures;
                rptMacroProcedures.DataBind();
            }


        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemoveMacro_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton _btn = (LinkButton)sender;
            if (_btn != null)
            {
                // The CommandArgument is compared with the id column. Text that isn't a number
                // throws, and the request goes to the error page.
                int _id = int.Parse(_btn.CommandArgument);
                if (utils.verifySession("BookingProcedures"))
                {
                    DataTable _BookingProcedures = (DataTable)Session["BookingProcedures"];
                    if (_BookingProcedures != null)
                    {
                        // Removes the first row whose id matches, scanning from the end.
                        for (int i = _BookingProcedures.Rows.Count - 1; i >= 0; i--)
                        {
                            //"id,procedureId,quantity"
                            if (_BookingProcedures.Rows[i]["id"].ToString() == _id.ToString())
                            {
                                _BookingProcedures.Rows.RemoveAt(i); break;
                            }
                        }
                        // Renumber: new rows take id = Rows.Count, which would repeat a remaining id and remove the wrong row.
                        for (int j = 0; j < _BookingProcedures.Rows.Count; j++) _BookingProcedures.Rows[j]["id"] = j;
                    }
                    Session["BookingProcedures"] = _BookingProcedures;
                    rptMacroProcedures.DataSource = _BookingProcedures;
                    rptMacroProcedures.DataBind();
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("booking:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }







}
