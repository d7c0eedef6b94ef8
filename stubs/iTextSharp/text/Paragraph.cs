// Replaces iTextSharp 5 for this program (iTextSharp is not served here): a paragraph of text runs,
// wrapped at the spaces within a width and drawn with PDFsharp, a line at a time.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using PdfSharp.Drawing;

namespace iTextSharp.text
{
    internal class Run
    {
        internal string text;
        internal bool bold;
        internal double size = 12;
        internal XColor color = XColors.Black;

        internal XFont Font => BaseFont.Body.Font(size, bold);
    }

    internal class Piece
    {
        internal double x;
        internal Run run;
        internal string text;
    }

    internal class Line
    {
        internal readonly List<Piece> pieces = new List<Piece>();
        internal double width, size;

        internal double Height => size * 1.25;
    }

    internal class Paragraph : IElement, ILayout
    {
        internal readonly List<Run> runs = new List<Run>();
        internal string align = "";

        // The runs wrapped at the spaces within that width; a "\n" breaks the line.
        internal List<Line> Lines(XGraphics gfx, double width)
        {
            var lines = new List<Line>();
            var line = new Line();
            foreach (Run run in runs)
            {
                foreach (string token in Regex.Split(run.text, "(\n| )"))
                {
                    if (token == "")
                        continue;
                    if (line.size < run.size)
                        line.size = run.size;
                    double w = gfx.MeasureString(token, run.Font).Width;
                    // A word wider than the whole width stays whole on a line of its own and runs
                    // past the edge, whereas iTextSharp splits such a word over lines.
                    if (token == "\n" || (token != " " && line.width > 0 && line.width + w > width))
                    {
                        lines.Add(Close(gfx, line));
                        line = new Line { size = run.size };
                        if (token == "\n")
                            continue;
                    }
                    if (token == " " && line.pieces.Count == 0)
                        continue;
                    Piece last = line.pieces.Count > 0 ? line.pieces[line.pieces.Count - 1] : null;
                    if (last != null && last.run == run)
                        last.text += token;
                    else
                        line.pieces.Add(new Piece { x = line.width, run = run, text = token });
                    line.width += w;
                }
            }
            if (line.pieces.Count > 0)
                lines.Add(Close(gfx, line));
            return lines;
        }

        // Draws the lines from y down, each aligned within the width; returns the y below them.
        internal double Draw(XGraphics gfx, List<Line> lines, double x, double y, double width)
        {
            foreach (Line line in lines)
            {
                double dx = align == "center" ? (width - line.width) / 2 : align == "right" ? width - line.width : 0;
                foreach (Piece piece in line.pieces)
                    gfx.DrawString(piece.text, piece.run.Font, new XSolidBrush(piece.run.color), x + dx + piece.x, y + line.size);
                y += line.Height;
            }
            return y;
        }

        void ILayout.Layout(Document document)
        {
            foreach (Line line in Lines(document.writer.gfx, document.Width))
            {
                XGraphics gfx = document.Room(line.Height);
                document.y = Draw(gfx, new List<Line> { line }, document.left, document.y, document.Width);
            }
            document.y += 6;
        }

        // Ends a line without its trailing spaces.
        private static Line Close(XGraphics gfx, Line line)
        {
            if (line.pieces.Count > 0)
            {
                Piece last = line.pieces[line.pieces.Count - 1];
                last.text = last.text.TrimEnd(' ');
                line.width = last.x + gfx.MeasureString(last.text, last.run.Font).Width;
            }
            return line;
        }
    }
}
