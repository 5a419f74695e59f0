/*
 * Besides the page builders, holds a PDF page counter, a polling wait and a temp-folder maker. The
 * assembly attribute turns off parallel test runs for the whole assembly, so tests that set
 * process-wide state such as environment variables or the application settings do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Xunit;
using ZXing;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Scanned-looking pages made for the tests: white pages with a barcode and/or a ruled grid,
    /// written as JPEG-image PDFs or multi-page TIFFs.
    /// </summary>
    public static class Samples
    {
        /// <summary>
        /// Magick.NET's native library must load before System.Drawing runs in the process, as
        /// the service does at its start. Once loaded, libgdiplus finds no fonts: the ScanStation
        /// tests run in a process of their own.
        /// </summary>
        public static void LoadMagick()
        {
            // Touching ResourceLimits is what forces the native library to load; the call also
            // caps ImageMagick's memory at 10 percent of total memory.
            ImageMagick.ResourceLimits.LimitMemory(new ImageMagick.Percentage(10));
        }

        public static string TempFolder(string name)
        {
            // The name plus eight hex digits of a new GUID, for example feeder-1f0c9a3b, so
            // repeated runs get distinct folders.
            string dir = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Bitmap Page(string code = null, BarcodeFormat format = BarcodeFormat.QR_CODE, bool grid = false)
        {
            Bitmap page = new Bitmap(850, 1100, PixelFormat.Format24bppRgb);
            page.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                if (code != null)
                {
                    // Linear codes get a wide 400 by 120 image and anything else a square 200 by
                    // 200, both drawn at (50, 50).
                    bool linear = format == BarcodeFormat.CODE_128 || format == BarcodeFormat.CODE_39;
                    BarcodeWriter writer = new BarcodeWriter
                    {
                        Format = format,
                        Options = new ZXing.Common.EncodingOptions { Width = linear ? 400 : 200, Height = linear ? 120 : 200, Margin = 10 }
                    };
                    using (Bitmap bc = writer.Write(code))
                    {
                        g.DrawImage(bc, 50, 50, bc.Width, bc.Height);
                    }
                }
                // Four horizontal lines at y 400, 600, 800 and 1000 and four vertical ones at x
                // 50, 300, 550 and 800, 3 pixels wide, form a table of three rows and three
                // columns below the barcode area.
                if (grid)
                {
                    using (Pen pen = new Pen(Color.Black, 3))
                    {
                        for (int y = 400; y <= 1000; y += 200)
                        {
                            g.DrawLine(pen, 50, y, 800, y);
                        }
                        for (int x = 50; x <= 800; x += 250)
                        {
                            g.DrawLine(pen, x, 300, x, 1050);
                        }
                    }
                }
            }
            return page;
        }

        public static void Pdf(string path, params Bitmap[] pages)
        {
            Pdf(path, 1, pages);
        }

        /// <summary>
        /// Each page holds the same JPEG image the given number of times.
        /// </summary>
        public static void Pdf(string path, int imagesPerPage, params Bitmap[] pages)
        {
            using (PdfDocument pdf = new PdfDocument())
            {
                foreach (Bitmap page in pages)
                {
                    PdfPage pdfPage = pdf.AddPage();
                    for (int i = 0; i < imagesPerPage; i++)
                    {
                        MemoryStream ms = new MemoryStream();
                        page.Save(ms, ImageFormat.Jpeg);
                        // Save leaves the stream at its end, so it is rewound before PDFsharp
                        // reads it.
                        ms.Position = 0;
                        XImage image = XImage.FromStream(ms);
                        // The page takes the image's physical size: 850 by 1100 pixels at 100 dpi
                        // give 612 by 792 points.
                        pdfPage.Width = XUnit.FromPoint(image.PointWidth);
                        pdfPage.Height = XUnit.FromPoint(image.PointHeight);
                        using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                        {
                            // Each copy is drawn over the whole page at the origin, so extra
                            // copies lie exactly on top of the first.
                            gfx.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                        }
                    }
                }
                pdf.Save(path);
            }
        }

        public static void Tiff(string path, params Bitmap[] pages)
        {
            using (Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffFile tif = new Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffFile())
            {
                tif.Pages.EncoderSettings.Compression = Vintasoft.Imaging.Codecs.ImageFiles.Tiff.TiffCompression.CcittGroup4;
                foreach (Bitmap page in pages)
                {
                    MemoryStream ms = new MemoryStream();
                    page.Save(ms, ImageFormat.Bmp);
                    ms.Position = 0;
                    tif.Pages.Add(new Vintasoft.Imaging.VintasoftImage(ms, true));
                }
                tif.Save(path);
            }
        }

        public static int PdfPageCount(string path)
        {
            using (PdfDocument pdf = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                return pdf.PageCount;
            }
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            // Checks the condition before any wait, then every 200 ms against wall-clock time;
            // with the default 60 seconds that is about 300 checks before it returns false,
            // leaving the assertion to the caller.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(200);
            }
            return true;
        }
    }
}
