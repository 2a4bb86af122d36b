// Replaces the PdfiumViewer library, which NuGet does not serve here: only the members that
// image_save_class calls. It hands the rendering on to the Docnet.Core package (pdfium).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private readonly string _path;

        private PdfDocument(string path, int page_count)
        {
            _path = path;
            PageCount = page_count;
        }

        public int PageCount { get; }

        /// <summary>
        /// Throws when the file is missing or is no PDF.
        /// </summary>
        public static PdfDocument Load(string path)
        {
            using (var reader = DocLib.Instance.GetDocReader(path, new PageDimensions(1.0)))
            {
                return new PdfDocument(path, reader.GetPageCount());
            }
        }

        /// <summary>
        /// Draws the page at dpiX/72 by dpiY/72 of its size in points, on white.
        /// </summary>
        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            using (var reader = DocLib.Instance.GetDocReader(_path, new PageDimensions(dpiX / 72.0)))
            using (var page_reader = reader.GetPageReader(page))
            {
                int width = page_reader.GetPageWidth();
                int height = page_reader.GetPageHeight();
                byte[] bgra = page_reader.GetImage();
                using (var rendered = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    BitmapData data = rendered.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                    Marshal.Copy(bgra, 0, data.Scan0, bgra.Length);
                    rendered.UnlockBits(data);
                    var image = new Bitmap(width, (int)Math.Round(height * dpiY / dpiX));
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawImage(rendered, 0, 0, image.Width, image.Height);
                    }
                    return image;
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
