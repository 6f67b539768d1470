/*
 * Shows subjective score data for one surface item as an optional scatter chart and a grid.
 * ReloadControl first stores the item id in view state, because both fill methods query by it. The
 * table from each query is held in the DtSubjectives view-state property. FillChart runs before
 * FillGrid and both assign DtSubjectives, so after a reload the property holds the grid's table.
 * Every method catches its own errors, logs them with the session user and redirects to /error
 * without ending the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI.HtmlChart;
using System.Drawing;
using Image = System.Web.UI.WebControls.Image;
using Telerik.Web.UI;

public partial class controls_module_medicalSubjectives : System.Web.UI.UserControl, framework_business.ISurfaceControlBase
{

    #region Events

    /// <summary>
    /// Kept in view state so the table survives postbacks; it is null until one of the fill methods
    /// has run.
    /// </summary>
    public DataTable DtSubjectives
    {
        get
        {
            if (this.ViewState["dtSubjectives"] == null)
            {
                return null;
            }
            else
            {
                return (System.Data.DataTable)this.ViewState["dtSubjectives"];
            }
        }
        set { this.ViewState["dtSubjectives"] = value; }
    }

    /// <summary>
    /// Returns 0 when view state holds no id, which is the case before ReloadControl has stored
    /// one.
    /// </summary>
    public int SurfaceItemId
    {
        get
        {
            if (this.ViewState["surfaceItemId"] == null)
            {
                return 0;
            }
            else
            {
                return (int)this.ViewState["surfaceItemId"];
            }
        }
        set { this.ViewState["surfaceItemId"] = value; }
    }

    #endregion

    #region Functions
    public void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false)
    {
        try
        {
            // This must be set before the fill calls, since both of them read SurfaceItemId to run
            // their queries.
            this.SurfaceItemId = controlFieldData.surfaceItemId;
            // When alternateView is true, the chart is skipped and only the grid is rebound.
            if (!alternateView)
                FillChart();
            FillGrid();
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    private void FillGrid()
    {
        try
        {

            DtSubjectives = framework_business.xData.GetSubjectivesAndNotesBySurfaceItemId(SurfaceItemId);

            DataView dv = new DataView(this.DtSubjectives);
            // The sort is set only when the table has more than one column, and in that case the
            // view expects a column named Date; a single-column table is bound unsorted.
            if (DtSubjectives.Columns.Count > 1)
                dv.Sort = "Date DESC";
            grdSubjectives.DataSource = dv;
            grdSubjectives.DataBind();

        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {

        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    #endregion

    private void FillChart()
    {
        // Fixed chart settings: the y axis tops out at highestScore with steps of stepValue, and
        // every series marker is drawn at markerSize.
        int highestScore = 10;
        int stepValue    = 1;
        int markerSize = 12;

        try
        {
            DtSubjectives = framework_business.xData.GetSubjectivesBySurfaceItemId(SurfaceItemId);
            if (DtSubjectives.Rows.Count > 0)
            {


                RadHtmlChart chart = new RadHtmlChart();

                chart.ID = "ScatterChart";
                chart.Legend.Appearance.Position = ChartLegendPosition.Bottom;
                chart.CssClass = "scatterChart";
                chart.PlotArea.XAxis.TitleAppearance.Text = "Complaints";
                chart.PlotArea.XAxis.Type = AxisType.Date;
                chart.PlotArea.XAxis.MinorGridLines.Visible = false;
                chart.PlotArea.XAxis.MajorGridLines.Visible = false;
                // X values are dates grouped by week and labelled as day/month/two-digit year.
                chart.PlotArea.XAxis.BaseUnit = DateTimeBaseUnit.Weeks;
                chart.PlotArea.XAxis.LabelsAppearance.DataFormatString = "{0:dd/MM/yy}";

                chart.PlotArea.YAxis.TitleAppearance.Text = "Score";
                chart.PlotArea.YAxis.MaxValue = highestScore;
                chart.PlotArea.YAxis.Step = stepValue;
                chart.PlotArea.YAxis.MinorGridLines.Visible = false;


                chart.ChartTitle.Text = "Subjectives (Pain Score History)";
                // The first column is skipped, so a table with three columns yields two series,
                // named after columns 1 and 2.
                for (int i = 0; i < this.DtSubjectives.Columns.Count - 1; i++)
                {
                    ScatterLineSeries series = new ScatterLineSeries();
                    series.Name = this.DtSubjectives.Columns[i + 1].ColumnName;
                    series.LabelsAppearance.Visible = false;
                    series.TooltipsAppearance.Visible = false;
                    series.LineAppearance.Width = 4;
                    series.MarkersAppearance.Size = markerSize;

                    foreach (System.Data.DataRow dr in this.DtSubjectives.Rows)
                    {

                        // A null score becomes 0, which the value > 0 check then keeps out of the
                        // series.
                        int value = dr[DtSubjectives.Columns[i + 1]] is System.DBNull ? 0 : Convert.ToInt32(dr[DtSubjectives.Columns[i + 1]]);

                        DateTime date = Convert.ToDateTime(dr["date"].ToString());

                        // The x value is milliseconds since 1 January 1970; for example, a date
                        // one day later gives 86400000.
                        System.TimeSpan diff = date.Subtract(new DateTime(1970, 1, 1));

                        ScatterSeriesItem sdi = new ScatterSeriesItem(Convert.ToDecimal(diff.TotalMilliseconds), Convert.ToDecimal(value));

                        // Only positive scores are plotted, so null, zero and negative cells leave
                        // gaps instead of points at 0.
                        if (value > 0)
                            series.SeriesItems.Add(sdi);

                    }

                    chart.PlotArea.Series.Add(series);
                }



                // The chart is created in code, so it is present only on requests where FillChart
                // runs and the table has rows.
                HtmlChartHolder.Controls.Add(chart);
            }
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }
    #region Postbacks
    protected void Page_Init(object sender, EventArgs e)
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        try
        {

            if (!this.Page.IsPostBack)
            {

            }
            else
            {


            }
        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }
    #endregion

}
