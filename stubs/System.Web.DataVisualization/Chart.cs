// Stand-in for System.Web.DataVisualization (the ASP.NET chart control), which Mono does not ship
// (its System.Windows.Forms.DataVisualization throws NotImplementedException). Written from the
// project's callers (150's WorkFlowController.GetImgChart, ExchangeManageController's and
// IntegralController's rank pictures, TestController.ChartImage): only the members they call. SaveImage draws the chart's
// first series (pie, column, bar, line or radar) and its legend with System.Drawing.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum RenderType { ImageTag }
    public enum ChartColorPalette { None, BrightPastel }
    public enum AxisEnabled { Auto, False, True }
    public enum SeriesChartType { Column, Line, Pie, Radar, Bar }
    public enum ChartValueType { Auto, Double }
    public enum Docking { Top, Bottom }
    public enum ChartImageFormat { Png }

    public class Grid { public bool Enabled { get; set; } }

    public class Axis
    {
        public Axis() { MajorGrid = new Grid { Enabled = true }; }
        public AxisEnabled Enabled { get; set; }
        public bool IsReversed { get; set; }
        public Grid MajorGrid { get; private set; }
    }

    /// <summary>The area's place in the chart, in percent of the chart's size.</summary>
    public class ElementPosition
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
    public class ChartArea3DStyle { public bool Enable3D { get; set; } }

    public class ChartArea
    {
        public ChartArea()
        {
            Area3DStyle = new ChartArea3DStyle();
            AxisX = new Axis(); AxisY = new Axis(); AxisX2 = new Axis(); AxisY2 = new Axis();
            Position = new ElementPosition();
        }
        public string Name { get; set; }
        public ChartArea3DStyle Area3DStyle { get; set; }
        public ElementPosition Position { get; private set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public Axis AxisX2 { get; private set; }
        public Axis AxisY2 { get; private set; }
    }

    public class DataPoint
    {
        public string Label { get; set; }
        public string LegendText { get; set; }
        public Color LabelBackColor { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : List<DataPoint> { }

    public class Series
    {
        public Series() { Points = new DataPointCollection(); }
        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public string ChartArea { get; set; }
        public int YValuesPerPoint { get; set; }
        public ChartValueType YValueType { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    public class Legend
    {
        public string Name { get; set; }
        public string DockedToChartArea { get; set; }
        public bool IsDockedInsideChartArea { get; set; }
        public Docking Docking { get; set; }
        public StringAlignment Alignment { get; set; }
        public bool Enabled { get; set; }
    }

    public class Chart
    {
        // The BrightPastel palette's colours, in order.
        static readonly Color[] BrightPastel = new[] { "#418CF0", "#FCB441", "#E0400A", "#056492", "#BFBFBF", "#1A3B69",
            "#FFE382", "#129CDD", "#CA6B4B", "#005CDB", "#F3D288", "#506381", "#F1B9A8", "#E0830A", "#7893BE" }
            .Select(ColorTranslator.FromHtml).ToArray();

        public Chart()
        {
            ChartAreas = new List<ChartArea>();
            Series = new List<Series>();
            Legends = new List<Legend>();
            Width = 300; Height = 300;
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public RenderType RenderType { get; set; }
        public ChartColorPalette Palette { get; set; }
        public List<ChartArea> ChartAreas { get; private set; }
        public List<Series> Series { get; private set; }
        public List<Legend> Legends { get; private set; }

        /// <summary>Draws the chart and writes it to the stream as an image.</summary>
        public void SaveImage(Stream imageStream, ChartImageFormat format)
        {
            using (var bmp = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                // Only the first series is drawn here; the real Chart draws every series in its
                // collection.
                var points = Series.Count > 0 ? Series[0].Points : new List<DataPoint>();
                // Legend.Enabled defaults to false in this stub but to true in the real control,
                // so here a legend is drawn only when the caller sets Enabled. Its Docking,
                // Alignment, DockedToChartArea and IsDockedInsideChartArea are not read, and the
                // entries always go in one column under the plot area.
                var legend = Legends.FirstOrDefault(l => l.Enabled);
                int legendHeight = legend != null && points.Count > 0 ? (int)(font.GetHeight(g) + 6) * points.Count : 0;
                var area = new RectangleF(10, 10, Math.Max(Width - 20, 1), Math.Max(Height - 20 - legendHeight, 1));
                if (Series.Count > 0)
                {
                    var chartArea = ChartAreas.FirstOrDefault(a => a.Name == Series[0].ChartArea) ?? ChartAreas.FirstOrDefault();
                    // a set position (percent of the chart) narrows the plot area
                    if (chartArea != null && chartArea.Position.Width > 0 && chartArea.Position.Height > 0)
                        area = new RectangleF(area.X + area.Width * chartArea.Position.X / 100, area.Y + area.Height * chartArea.Position.Y / 100,
                            area.Width * chartArea.Position.Width / 100, area.Height * chartArea.Position.Height / 100);
                    // No axes, grid lines or 3D effect are drawn, and the Palette property is not
                    // read: colours always come from the BrightPastel list. The real control draws
                    // axes with grid lines by default and honours Area3DStyle.Enable3D.
                    Draw(g, font, Series[0], area, chartArea != null && chartArea.AxisX.IsReversed);
                }
                if (legendHeight > 0)
                {
                    float y = area.Bottom + 6, step = font.GetHeight(g) + 6;
                    for (int i = 0; i < points.Count; i++, y += step)
                    {
                        using (var brush = new SolidBrush(ColorOf(i)))
                            g.FillRectangle(brush, 10, y, 10, 10);
                        g.DrawString(points[i].LegendText ?? "", font, Brushes.Black, 24, y - 2);
                    }
                }
                bmp.Save(imageStream, ImageFormat.Png);
            }
        }

        Color ColorOf(int i) { return BrightPastel[i % BrightPastel.Length]; }

        static double ValueOf(DataPoint p) { return p.YValues != null && p.YValues.Length > 0 ? p.YValues[0] : 0; }

        // Replaces the label keywords the callers use: #LEGENDTEXT, #VALY and #PERCENT (with an
        // optional {format}).
        static string LabelOf(DataPoint p, double total)
        {
            string text = (p.Label ?? "").Replace("#LEGENDTEXT", p.LegendText ?? "").Replace("#VALY", ValueOf(p).ToString(CultureInfo.CurrentCulture));
            return Regex.Replace(text, @"#PERCENT(\{(\w+)\})?", m =>
                (total == 0 ? 0 : ValueOf(p) / total).ToString(m.Groups[2].Success ? m.Groups[2].Value : "P", CultureInfo.CurrentCulture));
        }

        void Draw(Graphics g, Font font, Series series, RectangleF area, bool reversed)
        {
            var pts = series.Points;
            if (pts.Count == 0) return;
            double total = pts.Sum(ValueOf), max = Math.Max(pts.Max(ValueOf), 0);
            if (series.ChartType == SeriesChartType.Pie)
            {
                float d = Math.Min(area.Width, area.Height);
                var box = new RectangleF(area.X + (area.Width - d) / 2, area.Y + (area.Height - d) / 2, d, d);
                float start = -90;
                for (int i = 0; i < pts.Count; i++)
                {
                    float sweep = total == 0 ? 0 : (float)(ValueOf(pts[i]) / total * 360);
                    using (var brush = new SolidBrush(ColorOf(i)))
                        g.FillPie(brush, box.X, box.Y, box.Width, box.Height, start, sweep);
                    double mid = (start + sweep / 2) * Math.PI / 180;
                    g.DrawString(LabelOf(pts[i], total), font, Brushes.Black,
                        (float)(box.X + d / 2 + Math.Cos(mid) * d / 3), (float)(box.Y + d / 2 + Math.Sin(mid) * d / 3));
                    start += sweep;
                }
            }
            else if (series.ChartType == SeriesChartType.Bar)
            {
                // horizontal bars; the first point is drawn at the bottom unless the X axis is reversed
                float step = area.Height / pts.Count;
                for (int i = 0; i < pts.Count; i++)
                {
                    float w = max == 0 ? 0 : (float)(ValueOf(pts[i]) / max * area.Width);
                    float y = reversed ? area.Y + i * step : area.Bottom - (i + 1) * step;
                    using (var brush = new SolidBrush(ColorOf(i)))
                        g.FillRectangle(brush, area.X, y + step / 4, w, step / 2);
                    string label = LabelOf(pts[i], total);
                    var size = g.MeasureString(label, font);
                    // This stub paints LabelBackColor only in bar charts, while the real control
                    // applies it to point labels of every chart type.
                    if (pts[i].LabelBackColor != Color.Empty)
                        using (var back = new SolidBrush(pts[i].LabelBackColor))
                            g.FillRectangle(back, area.X + 2, y + (step - size.Height) / 2, size.Width, size.Height);
                    g.DrawString(label, font, Brushes.Black, area.X + 2, y + (step - size.Height) / 2);
                }
            }
            else if (series.ChartType == SeriesChartType.Radar)
            {
                float r = Math.Min(area.Width, area.Height) / 2;
                var c = new PointF(area.X + area.Width / 2, area.Y + area.Height / 2);
                var poly = new PointF[pts.Count];
                for (int i = 0; i < pts.Count; i++)
                {
                    double a = -Math.PI / 2 + 2 * Math.PI * i / pts.Count;
                    var edge = new PointF((float)(c.X + Math.Cos(a) * r), (float)(c.Y + Math.Sin(a) * r));
                    g.DrawLine(Pens.LightGray, c, edge);
                    double k = max == 0 ? 0 : ValueOf(pts[i]) / max;
                    poly[i] = new PointF((float)(c.X + Math.Cos(a) * r * k), (float)(c.Y + Math.Sin(a) * r * k));
                    g.DrawString(LabelOf(pts[i], total), font, Brushes.Black, edge);
                }
                if (pts.Count > 2)
                    using (var brush = new SolidBrush(Color.FromArgb(160, ColorOf(0))))
                        g.FillPolygon(brush, poly);
            }
            else
            {
                float step = area.Width / pts.Count;
                var line = new PointF[pts.Count];
                for (int i = 0; i < pts.Count; i++)
                {
                    // Heights are scaled so that the largest value fills the whole area height.
                    // The real control's Y axis rounds its maximum up to an interval, so its
                    // tallest column stops short of the top.
                    float h = max == 0 ? 0 : (float)(ValueOf(pts[i]) / max * area.Height);
                    // As with bars, each point takes its own palette colour by index here, whereas
                    // the real control gives every point of a column or bar series the series'
                    // single colour.
                    if (series.ChartType == SeriesChartType.Column)
                        using (var brush = new SolidBrush(ColorOf(i)))
                            g.FillRectangle(brush, area.X + i * step + step / 4, area.Bottom - h, step / 2, h);
                    line[i] = new PointF(area.X + i * step + step / 2, area.Bottom - h);
                    g.DrawString(LabelOf(pts[i], total), font, Brushes.Black, area.X + i * step, area.Bottom - h - font.GetHeight(g));
                }
                if (series.ChartType == SeriesChartType.Line && pts.Count > 1)
                    using (var pen = new Pen(ColorOf(0), 2))
                        g.DrawLines(pen, line);
            }
        }
    }
}
