// Replaces iTextSharp 5 for this program (iTextSharp is not served here): turns the templates' HTML
// (read by HtmlAgilityPack) into elements: paragraphs (p, br, font, b), tables (table, tr, td) and images (img).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharp.Drawing;

namespace iTextSharp.text.html.simpleparser
{
    public class StyleSheet
    {
    }

    public class HTMLWorker
    {
        // The sizes of <font size=1> to <font size=7>, in points.
        private static readonly double[] FontSizes = { 8, 10, 12, 14, 18, 24, 36 };

        private readonly List<IElement> elements = new List<IElement>();
        private Paragraph paragraph;

        /// <summary>
        /// The style sheet is ignored here, whereas iTextSharp's HTMLWorker applies its tag and
        /// class styles.
        /// </summary>
        public static List<IElement> ParseToList(TextReader reader, StyleSheet style)
        {
            var html = new HtmlDocument();
            html.Load(reader);
            var worker = new HTMLWorker();
            worker.Walk(html.DocumentNode, new Run(), "");
            worker.Flush();
            return worker.elements;
        }

        private void Walk(HtmlNode node, Run style, string align)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    Text(Regex.Replace(HtmlEntity.DeEntitize(child.InnerText), @"\s+", " "), style, align);
                    continue;
                }
                if (child.NodeType != HtmlNodeType.Element)
                    continue;
                var inner = new Run { bold = style.bold, size = style.size, color = Color(child.GetAttributeValue("color", null), style.color) };
                switch (child.Name)
                {
                    case "head":
                    case "script":
                    case "style":
                        break;
                    case "br":
                        Text("\n", style, align);
                        break;
                    case "img":
                        Flush();
                        elements.Add(Img(child));
                        break;
                    case "table":
                        Flush();
                        elements.Add(Table(child, inner));
                        break;
                    case "b":
                    case "strong":
                        inner.bold = true;
                        Walk(child, inner, align);
                        break;
                    case "font":
                        int size = child.GetAttributeValue("size", 0);
                        if (size >= 1 && size <= FontSizes.Length)
                            inner.size = FontSizes[size - 1];
                        Walk(child, inner, child.GetAttributeValue("align", align));
                        break;
                    case "p":
                    case "div":
                    case "center":
                        Flush();
                        Walk(child, inner, child.Name == "center" ? "center" : child.GetAttributeValue("align", align));
                        Flush();
                        break;
                    // Any other tag only passes its text on, with no styling of its own, whereas
                    // iTextSharp's worker also renders i, u, headings, lists and hr.
                    default:
                        Walk(child, inner, align);
                        break;
                }
            }
        }

        private void Text(string text, Run style, string align)
        {
            if (paragraph == null)
            {
                if (text.Trim() == "" && text != "\n")
                    return;
                paragraph = new Paragraph { align = align };
            }
            paragraph.runs.Add(new Run { text = text, bold = style.bold, size = style.size, color = style.color });
        }

        private void Flush()
        {
            if (paragraph != null)
                elements.Add(paragraph);
            paragraph = null;
        }

        private static Image Img(HtmlNode node)
        {
            string style = node.GetAttributeValue("style", "");
            // The src is read only as a local file path, whereas iTextSharp's worker also loads an
            // image from a URL.
            return new Image(File.ReadAllBytes(node.GetAttributeValue("src", "")))
            {
                width = Length(node.GetAttributeValue("width", Regex.Match(style, @"width:\s*(\d+)").Groups[1].Value)),
                height = Length(node.GetAttributeValue("height", Regex.Match(style, @"height:\s*(\d+)").Groups[1].Value)),
                align = node.GetAttributeValue("align", "")
            };
        }

        private static Table Table(HtmlNode node, Run style)
        {
            var table = new Table();
            foreach (HtmlNode tr in node.Descendants("tr"))
            {
                var rowStyle = new Run { bold = style.bold, size = style.size, color = Color(tr.GetAttributeValue("color", null), style.color) };
                var row = new List<Cell>();
                // Cells keep only their paragraphs and any colspan is ignored, whereas
                // iTextSharp's worker also spans cells and keeps images in them.
                foreach (HtmlNode td in tr.Elements("td"))
                {
                    var cell = new HTMLWorker();
                    cell.Walk(td, rowStyle, td.GetAttributeValue("align", ""));
                    cell.Flush();
                    string background = td.GetAttributeValue("bgcolor", tr.GetAttributeValue("bgcolor", null));
                    row.Add(new Cell
                    {
                        paragraphs = cell.elements.OfType<Paragraph>().ToList(),
                        background = background == null ? (XColor?)null : Color(background, XColors.White),
                        width = Length(td.GetAttributeValue("width", "").TrimEnd('%'))
                    });
                }
                table.rows.Add(row);
            }
            return table;
        }

        private static double Length(string value)
        {
            double length;
            double.TryParse(value.Replace("px", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out length);
            return length;
        }

        private static XColor Color(string hex, XColor otherwise)
        {
            // Only a # followed by six hex digits gives a color; a color name or a three-digit
            // form falls back to the given color, whereas iTextSharp also reads those.
            if (hex == null || !hex.StartsWith("#") || hex.Length != 7)
                return otherwise;
            int rgb = int.Parse(hex.Substring(1), NumberStyles.HexNumber);
            return XColor.FromArgb(255, (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
        }
    }

    internal class Cell
    {
        internal List<Paragraph> paragraphs;
        internal XColor? background;
        internal double width;
    }

    internal class Table : IElement, ILayout
    {
        private const double Padding = 2;
        internal readonly List<List<Cell>> rows = new List<List<Cell>>();

        // Column widths from the first row, its percentages taken as shares of the width between the margins.
        void ILayout.Layout(Document document)
        {
            if (rows.Count == 0)
                return;
            List<Cell> first = rows[0];
            double[] widths = first.Select(c => c.width > 0 ? c.width : 100.0 / first.Count).ToArray();
            double total = widths.Sum();
            widths = widths.Select(w => w * document.Width / total).ToArray();
            foreach (List<Cell> row in rows)
            {
                int columns = System.Math.Min(row.Count, widths.Length);
                var lines = new List<Line>[columns][];
                double height = 0;
                for (int i = 0; i < columns; i++)
                {
                    lines[i] = row[i].paragraphs.Select(p => p.Lines(document.writer.gfx, widths[i] - 2 * Padding)).ToArray();
                    height = System.Math.Max(height, lines[i].Sum(pl => pl.Sum(l => l.Height)) + 2 * Padding);
                }
                XGraphics gfx = document.Room(height);
                double x = document.left;
                for (int i = 0; i < columns; i++)
                {
                    if (row[i].background.HasValue)
                        gfx.DrawRectangle(new XSolidBrush(row[i].background.Value), x, document.y, widths[i], height);
                    double y = document.y + Padding;
                    for (int k = 0; k < lines[i].Length; k++)
                        y = row[i].paragraphs[k].Draw(gfx, lines[i][k], x + Padding, y, widths[i] - 2 * Padding);
                    x += widths[i];
                }
                document.y += height;
            }
            document.y += 6;
        }
    }
}
