// Replaces iTextSharp 5 for this program (iTextSharp is not served here): the writer of a Document's PDF,
// its direct content (a line of text at a point of the current page) and the fonts, all through PDFsharp.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.WPFonts;

namespace iTextSharp.text.pdf
{
    public class PdfWriter
    {
        internal readonly PdfDocument pdf = new PdfDocument();
        internal XGraphics gfx;
        private readonly Stream os;

        private PdfWriter(Stream os)
        {
            this.os = os;
            DirectContent = new PdfContentByte(this);
        }

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            document.writer = new PdfWriter(os);
            return document.writer;
        }

        public int PageNumber => pdf.PageCount;

        public PdfContentByte DirectContent { get; }

        internal void NewPage(Rectangle size)
        {
            if (gfx != null)
                gfx.Dispose();
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(size.Width);
            page.Height = XUnit.FromPoint(size.Height);
            gfx = XGraphics.FromPdfPage(page);
        }

        internal void Close()
        {
            gfx.Dispose();
            pdf.Save(os, true);
        }
    }

    public class PdfContentByte
    {
        private readonly PdfWriter writer;
        private XFont font;
        private float x, y;

        internal PdfContentByte(PdfWriter writer)
        {
            this.writer = writer;
        }

        public void BeginText()
        {
            x = 0;
            y = 0;
        }

        public void SetFontAndSize(BaseFont bf, float size)
        {
            font = bf.Font(size, false);
        }

        public void SetTextMatrix(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        // Draws on the baseline at (x, y), y counted from the page's bottom as in PDF.
        public void ShowText(string text)
        {
            writer.gfx.DrawString(text, font, XBrushes.Black, x, writer.gfx.PageSize.Height - y);
        }

        public void EndText()
        {
        }
    }

    public class ColumnText
    {
        private readonly PdfContentByte canvas;

        public ColumnText(PdfContentByte canvas)
        {
            this.canvas = canvas;
        }
    }

    public class BaseFont
    {
        public const string IDENTITY_H = "Identity-H";

        // The body text's font: Segoe WP, which PDFsharp ships.
        internal static readonly BaseFont Body = new BaseFont(FontResolver.Body, IDENTITY_H);

        private readonly string family;
        private readonly string encoding;

        static BaseFont()
        {
            GlobalFontSettings.FontResolver = new FontResolver();
        }

        private BaseFont(string family, string encoding)
        {
            this.family = family;
            this.encoding = encoding;
        }

        // Loads the TrueType file at that path; throws where it is missing.
        public static BaseFont CreateFont(string name, string encoding, bool embedded)
        {
            FontResolver.Faces[name] = File.ReadAllBytes(name);
            return new BaseFont(name, encoding);
        }

        internal XFont Font(double size, bool bold)
        {
            var options = new XPdfFontOptions(encoding == IDENTITY_H ? PdfFontEncoding.Unicode : PdfFontEncoding.WinAnsi);
            return new XFont(family, size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular, options);
        }
    }

    // Serves PDFsharp the fonts by face name: Segoe WP for the body, the files that BaseFont.CreateFont loaded.
    internal class FontResolver : IFontResolver
    {
        internal const string Body = "Segoe WP";
        internal static readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>
        {
            [Body] = FontDataHelper.SegoeWP,
            [Body + " Bold"] = FontDataHelper.SegoeWPBold
        };

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (familyName == Body)
                return new FontResolverInfo(bold ? Body + " Bold" : Body);
            return new FontResolverInfo(familyName, bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return Faces[faceName];
        }
    }
}
