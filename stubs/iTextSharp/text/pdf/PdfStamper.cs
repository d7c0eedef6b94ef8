// Replaces iTextSharp 5 for this program (iTextSharp is not served here): reading a PDF to sign it, the
// signature's visible appearance (drawn with PDFsharp) and the QR code of its validation address (QRCoder).
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using QRCoder;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal readonly PdfDocument pdf;

        // Reads the whole file, so that it is free to be deleted while the document is signed.
        public PdfReader(string filename)
        {
            pdf = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(File.ReadAllBytes(filename)), PdfDocumentOpenMode.Modify);
        }

        public int NumberOfPages => pdf.PageCount;

        public void Close()
        {
            pdf.Close();
        }
    }

    public class PdfStamper
    {
        internal readonly PdfReader reader;
        internal readonly Stream os;

        private PdfStamper(PdfReader reader, Stream os)
        {
            this.reader = reader;
            this.os = os;
            SignatureAppearance = new PdfSignatureAppearance(this);
        }

        public PdfSignatureAppearance SignatureAppearance { get; }

        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion)
        {
            return new PdfStamper(reader, os);
        }
    }

    public class PdfSignatureAppearance : IAnnotationAppearanceHandler
    {
        public enum RenderingMode
        {
            DESCRIPTION,
            GRAPHIC_AND_DESCRIPTION
        }

        internal readonly PdfStamper stamper;
        internal Rectangle rect;
        internal int page;

        internal PdfSignatureAppearance(PdfStamper stamper)
        {
            this.stamper = stamper;
        }

        public string Reason { get; set; }
        public string Location { get; set; }
        public RenderingMode SignatureRenderingMode { get; set; }
        public Image SignatureGraphic { get; set; }
        public string Layer2Text { get; set; }

        public void SetVisibleSignature(Rectangle pageRect, int page, string fieldName)
        {
            rect = pageRect;
            this.page = page;
        }

        // The origin is the rectangle's top left. The graphic fills the height of the left half, against the
        // description; the description (its font as large as fits) fills the right half.
        public void DrawAppearance(XGraphics gfx, XRect bounds)
        {
            double half = bounds.Width / 2, left = 2;
            if (SignatureRenderingMode == RenderingMode.GRAPHIC_AND_DESCRIPTION)
            {
                double side = System.Math.Min(bounds.Height, half);
                gfx.DrawImage(SignatureGraphic.ToXImage(), half - side, (bounds.Height - side) / 2, side, side);
                left = half + 2;
            }
            double width = bounds.Width - left - 2;
            for (double size = 12; size > 1; size -= 0.5)
            {
                var text = new Paragraph();
                text.runs.Add(new Run { text = Layer2Text, size = size });
                var lines = text.Lines(gfx, width);
                if (size <= 1.5 || lines.Sum(l => l.Height) <= bounds.Height)
                {
                    text.Draw(gfx, lines, left, 0, width);
                    return;
                }
            }
        }
    }

    public class BarcodeQRCode
    {
        private readonly string content;
        private readonly int size;

        public BarcodeQRCode(string content, int width, int height, System.Collections.IDictionary hints)
        {
            this.content = content;
            size = System.Math.Max(width, height);
        }

        // The QR code as a PNG image of that size in pixels at the least, a pixel a module at the least.
        public Image GetImage()
        {
            using (var generator = new QRCodeGenerator())
            {
                QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L);
                int pixels = System.Math.Max(1, (size + data.ModuleMatrix.Count - 1) / data.ModuleMatrix.Count);
                byte[] png = new PngByteQRCode(data).GetGraphic(pixels, new byte[] { 0, 0, 0, 255 }, new byte[] { 255, 255, 255, 255 }, true);
                return new Image(png);
            }
        }
    }
}
