// Stand-in for the commercial Telerik UI for ASP.NET AJAX control suite (Telerik.Web.UI), written
// from this code's callers (controls/module/medicalSubjectives.ascx.cs): only the members they call.
// No chart is drawn: the control renders the chart title and, as a plain table, each series' points
// (x, milliseconds since 1970-01-01, shown as a date in the x axis' label format; y as a number).
// The settings the callers make that only shape a drawn chart (legend position, axis type and base
// unit, grid lines, maximum, step, line width, marker size, labels and tooltips) are kept, not drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.HtmlChart;

namespace Telerik.Web.UI.HtmlChart
{
    /// <summary>
    /// Mirrors the chart's settings tree: RadHtmlChart owns a legend, a title and a plot area, and
    /// the plot area owns the x axis, the y axis and the series list. Each nested object is created
    /// once with its owner and offered read-only, so callers change its values rather than replace
    /// it. Where Telerik's control draws the chart in the browser, RenderContents here writes HTML
    /// once on the server, and it falls back to the short date format "{0:d}" when the x labels
    /// have no format. The enums carry only the one value each caller sets, while Telerik's legend
    /// position also has Top, Left and Right.
    /// </summary>
    public enum ChartLegendPosition
    {
        Bottom
    }

    public enum AxisType
    {
        Date
    }

    public enum DateTimeBaseUnit
    {
        Weeks
    }

    public class ChartTitle
    {
        public string Text { get; set; }
    }

    public class LegendAppearance
    {
        public ChartLegendPosition Position { get; set; }
    }

    public class ChartLegend
    {
        private readonly LegendAppearance appearance = new LegendAppearance();
        public LegendAppearance Appearance { get { return appearance; } }
    }

    public class AxisTitleAppearance
    {
        public string Text { get; set; }
    }

    public class AxisLabelsAppearance
    {
        public string DataFormatString { get; set; }
    }

    public class AxisGridLines
    {
        private bool visible = true;
        public bool Visible { get { return visible; } set { visible = value; } }
    }

    public class XAxis
    {
        private readonly AxisTitleAppearance titleAppearance = new AxisTitleAppearance();
        private readonly AxisLabelsAppearance labelsAppearance = new AxisLabelsAppearance();
        private readonly AxisGridLines minorGridLines = new AxisGridLines();
        private readonly AxisGridLines majorGridLines = new AxisGridLines();

        public AxisTitleAppearance TitleAppearance { get { return titleAppearance; } }
        public AxisLabelsAppearance LabelsAppearance { get { return labelsAppearance; } }
        public AxisGridLines MinorGridLines { get { return minorGridLines; } }
        public AxisGridLines MajorGridLines { get { return majorGridLines; } }
        public AxisType Type { get; set; }
        public DateTimeBaseUnit BaseUnit { get; set; }
    }

    public class YAxis
    {
        private readonly AxisTitleAppearance titleAppearance = new AxisTitleAppearance();
        private readonly AxisGridLines minorGridLines = new AxisGridLines();

        public AxisTitleAppearance TitleAppearance { get { return titleAppearance; } }
        public AxisGridLines MinorGridLines { get { return minorGridLines; } }
        public decimal? MaxValue { get; set; }
        public decimal? Step { get; set; }
    }

    public class PlotArea
    {
        private readonly XAxis xAxis = new XAxis();
        private readonly YAxis yAxis = new YAxis();
        private readonly List<ScatterLineSeries> series = new List<ScatterLineSeries>();

        public XAxis XAxis { get { return xAxis; } }
        public YAxis YAxis { get { return yAxis; } }
        public IList<ScatterLineSeries> Series { get { return series; } }
    }

    public class SeriesLabelsAppearance
    {
        public bool Visible { get; set; }
    }

    public class SeriesTooltipsAppearance
    {
        public bool Visible { get; set; }
    }

    public class SeriesLineAppearance
    {
        public int Width { get; set; }
    }

    public class SeriesMarkersAppearance
    {
        public int Size { get; set; }
    }
}

namespace Telerik.Web.UI
{
    public class ScatterSeriesItem
    {
        public ScatterSeriesItem(decimal x, decimal y)
        {
            X = x;
            Y = y;
        }

        internal decimal X { get; private set; }
        internal decimal Y { get; private set; }
    }

    public class ScatterLineSeries
    {
        private readonly SeriesLabelsAppearance labelsAppearance = new SeriesLabelsAppearance();
        private readonly SeriesTooltipsAppearance tooltipsAppearance = new SeriesTooltipsAppearance();
        private readonly SeriesLineAppearance lineAppearance = new SeriesLineAppearance();
        private readonly SeriesMarkersAppearance markersAppearance = new SeriesMarkersAppearance();
        private readonly List<ScatterSeriesItem> seriesItems = new List<ScatterSeriesItem>();

        public string Name { get; set; }
        public SeriesLabelsAppearance LabelsAppearance { get { return labelsAppearance; } }
        public SeriesTooltipsAppearance TooltipsAppearance { get { return tooltipsAppearance; } }
        public SeriesLineAppearance LineAppearance { get { return lineAppearance; } }
        public SeriesMarkersAppearance MarkersAppearance { get { return markersAppearance; } }
        public IList<ScatterSeriesItem> SeriesItems { get { return seriesItems; } }
    }

    public class RadHtmlChart : WebControl
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        private readonly ChartLegend legend = new ChartLegend();
        private readonly PlotArea plotArea = new PlotArea();
        private readonly ChartTitle chartTitle = new ChartTitle();

        public RadHtmlChart() : base(HtmlTextWriterTag.Div)
        {
        }

        public ChartLegend Legend { get { return legend; } }
        public PlotArea PlotArea { get { return plotArea; } }
        public ChartTitle ChartTitle { get { return chartTitle; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(chartTitle.Text))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.H4);
                writer.Write(HttpUtility.HtmlEncode(chartTitle.Text));
                writer.RenderEndTag();
            }

            string xFormat = string.IsNullOrEmpty(plotArea.XAxis.LabelsAppearance.DataFormatString)
                ? "{0:d}" : plotArea.XAxis.LabelsAppearance.DataFormatString;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "table table-condensed");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Thead);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            HeaderCell(writer, "");
            HeaderCell(writer, plotArea.XAxis.TitleAppearance.Text);
            HeaderCell(writer, plotArea.YAxis.TitleAppearance.Text);
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
            foreach (ScatterLineSeries series in plotArea.Series)
            {
                foreach (ScatterSeriesItem item in series.SeriesItems)
                {
                    DateTime x = Epoch.AddMilliseconds((double)item.X);
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    Cell(writer, series.Name);
                    Cell(writer, string.Format(CultureInfo.CurrentCulture, xFormat, x));
                    Cell(writer, item.Y.ToString(CultureInfo.CurrentCulture));
                    writer.RenderEndTag();
                }
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        private static void HeaderCell(HtmlTextWriter writer, string text)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Th);
            writer.Write(HttpUtility.HtmlEncode(text ?? ""));
            writer.RenderEndTag();
        }

        private static void Cell(HtmlTextWriter writer, string text)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.Write(HttpUtility.HtmlEncode(text ?? ""));
            writer.RenderEndTag();
        }
    }
}
