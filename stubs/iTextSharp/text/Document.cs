// Replaces iTextSharp 5 for this program (iTextSharp is not served here): the document, its page size and
// its elements, laid out from the top margin down onto PDFsharp pages; a new page when one is full.
using System;
using System.IO;
using iTextSharp.text.pdf;
using PdfSharp.Drawing;

namespace iTextSharp.text
{
    public interface IElement
    {
    }

    // What an element does when Document.Add lays it out on the writer's pages.
    internal interface ILayout
    {
        void Layout(Document document);
    }

    public class Rectangle
    {
        internal readonly float llx, lly, urx, ury;

        public Rectangle(float llx, float lly, float urx, float ury)
        {
            this.llx = llx;
            this.lly = lly;
            this.urx = urx;
            this.ury = ury;
        }

        internal float Width => urx - llx;
        internal float Height => ury - lly;
    }

    public class PageSize
    {
        public static readonly Rectangle A4 = new Rectangle(0, 0, 595, 842);
    }

    public class Document
    {
        internal readonly Rectangle pageSize;
        internal float left = 36, right = 36, top = 36, bottom = 36;
        internal PdfWriter writer;
        internal double y;
        private bool creationDate;

        public Document(Rectangle pageSize)
        {
            this.pageSize = pageSize;
        }

        public float RightMargin => right;
        public float BottomMargin => bottom;
        internal double Width => pageSize.Width - left - right;

        public bool SetMargins(float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            left = marginLeft;
            right = marginRight;
            top = marginTop;
            bottom = marginBottom;
            return true;
        }

        public bool AddCreationDate()
        {
            creationDate = true;
            return true;
        }

        public void Open()
        {
            if (creationDate)
                writer.pdf.Info.CreationDate = DateTime.Now;
            NewPage();
        }

        public bool Add(IElement element)
        {
            ((ILayout)element).Layout(this);
            return true;
        }

        public void Close()
        {
            writer.Close();
        }

        // The page's graphics with room for a block of that height at y; a new page where the current one is full.
        internal XGraphics Room(double height)
        {
            if (y + height > pageSize.Height - bottom && y > top)
                NewPage();
            return writer.gfx;
        }

        private void NewPage()
        {
            writer.NewPage(pageSize);
            y = top;
        }
    }

    public class Image : IElement, ILayout
    {
        internal readonly byte[] data;
        internal double width, height;
        internal string align = "";

        internal Image(byte[] data)
        {
            this.data = data;
        }

        internal XImage ToXImage()
        {
            XImage image = XImage.FromStream(new MemoryStream(data));
            image.Interpolate = false;
            return image;
        }

        void ILayout.Layout(Document document)
        {
            XImage image = ToXImage();
            double w = width > 0 ? width : image.PointWidth;
            double h = height > 0 ? height : image.PointHeight;
            XGraphics gfx = document.Room(h);
            double x = document.left;
            if (align == "right")
                x += document.Width - w;
            else if (align == "center")
                x += (document.Width - w) / 2;
            gfx.DrawImage(image, x, document.y, w, h);
            document.y += h;
        }
    }
}
