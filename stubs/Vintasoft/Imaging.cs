// Stand-in for the VintaSoft Imaging library, which no package registry here serves. Only the
// members that ValmeRo and ScanStation call are here; TIFF files are read and written through
// LibTiff.NET. Registration accepts its arguments and checks nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using Vintasoft.Imaging.Codecs.ImageFiles.Tiff;

namespace Vintasoft.Imaging
{
    public static class ImagingGlobalSettings
    {
        public static void RegisterImaging(string user, string email, string key)
        {
        }
    }

    public enum PixelFormat
    {
        Indexed1,
        Gray8,
        Bgr24
    }

    /// <summary>
    /// One page image; it keeps its own copy of the pixels.
    /// </summary>
    public class VintasoftImage : IDisposable
    {
        internal Bitmap bitmap;
        private readonly PixelFormat pixelFormat;

        internal VintasoftImage(Bitmap bmp, PixelFormat format)
        {
            bitmap = bmp;
            pixelFormat = format;
        }

        public VintasoftImage(Stream stream, bool disposeStream)
        {
            using (Image img = Image.FromStream(stream))
            {
                // Any source other than 1-bit indexed reports Bgr24 in this stub, gray included,
                // where VintaSoft Imaging reports the pixel format the image really has.
                pixelFormat = TiffCodec.FormatOf(img.PixelFormat);
                bitmap = TiffCodec.ToRgb(img);
            }
            if (disposeStream)
            {
                stream.Dispose();
            }
        }

        public PixelFormat PixelFormat
        {
            get { return pixelFormat; }
        }

        /// <summary>
        /// A new bitmap that the caller disposes.
        /// </summary>
        public Bitmap GetAsBitmap()
        {
            return new Bitmap(bitmap);
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }

    public class VintasoftBitmap : IDisposable
    {
        internal readonly Bitmap bitmap;

        internal VintasoftBitmap(Bitmap bmp)
        {
            bitmap = bmp;
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }

    /// <summary>
    /// The pages of every file added, in order.
    /// </summary>
    public class ImageCollection : List<VintasoftImage>, IDisposable
    {
        /// <summary>
        /// Only TIFF files can be added in this stub; VintaSoft Imaging's ImageCollection also
        /// loads the other formats it supports, such as BMP, JPEG and PNG.
        /// </summary>
        public void Add(string filename)
        {
            using (TiffFile tif = new TiffFile(filename))
            {
                foreach (TiffPage page in tif.Pages)
                {
                    Add(page.GetImage());
                }
            }
        }

        public void ClearAndDisposeItems()
        {
            ForEach(i => i.Dispose());
            Clear();
        }

        public void Dispose()
        {
            ClearAndDisposeItems();
        }
    }

    /// <summary>
    /// TIFF reading and writing shared by the stand-ins.
    /// </summary>
    internal static class TiffCodec
    {
        internal static PixelFormat FormatOf(System.Drawing.Imaging.PixelFormat format)
        {
            return format == System.Drawing.Imaging.PixelFormat.Format1bppIndexed ? PixelFormat.Indexed1 : PixelFormat.Bgr24;
        }

        /// <summary>
        /// A 24-bit copy of any image, with its resolution.
        /// </summary>
        internal static Bitmap ToRgb(Image img)
        {
            Bitmap bmp = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            if (img.HorizontalResolution > 0 && img.VerticalResolution > 0)
            {
                bmp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
            }
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(img, 0, 0, img.Width, img.Height);
            }
            return bmp;
        }

        /// <summary>
        /// True when the image has no dark pixel.
        /// </summary>
        internal static bool IsBlank(Bitmap bmp)
        {
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Every page of a TIFF file, read through a managed stream.
        /// </summary>
        internal static List<VintasoftImage> Read(string path)
        {
            List<VintasoftImage> pages = new List<VintasoftImage>();
            using (Tiff tif = Tiff.Open(path, "r"))
            {
                if (tif == null)
                {
                    throw new IOException("Not a TIFF file: " + path);
                }
                do
                {
                    int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                    int height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                    FieldValue[] bits = tif.GetField(TiffTag.BITSPERSAMPLE);
                    FieldValue[] xres = tif.GetField(TiffTag.XRESOLUTION);
                    int[] raster = new int[width * height];
                    if (!tif.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT))
                    {
                        throw new IOException("Unreadable TIFF page: " + path);
                    }
                    Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    if (xres != null && xres[0].ToFloat() > 0)
                    {
                        bmp.SetResolution(xres[0].ToFloat(), xres[0].ToFloat());
                    }
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
                    byte[] row = new byte[data.Stride];
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            int p = raster[y * width + x];
                            row[x * 3] = (byte)Tiff.GetB(p);
                            row[x * 3 + 1] = (byte)Tiff.GetG(p);
                            row[x * 3 + 2] = (byte)Tiff.GetR(p);
                        }
                        Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                    }
                    bmp.UnlockBits(data);
                    bool bilevel = bits != null && bits[0].ToInt() == 1;
                    pages.Add(new VintasoftImage(bmp, bilevel ? PixelFormat.Indexed1 : PixelFormat.Bgr24));
                } while (tif.ReadDirectory());
            }
            return pages;
        }

        /// <summary>
        /// Writes the bitmaps as the pages of one TIFF file: bilevel (dark pixels black) with
        /// CCITT Group 4, 8-bit gray, or 24-bit colour with the given compression.
        /// </summary>
        internal static void Write(string path, IList<Bitmap> pages, PixelFormat format, Compression compression, int jpegQuality)
        {
            using (Tiff tif = Tiff.Open(path, "w"))
            {
                if (tif == null)
                {
                    throw new IOException("Cannot write TIFF file: " + path);
                }
                foreach (Bitmap page in pages)
                {
                    int width = page.Width, height = page.Height;
                    int samples = format == PixelFormat.Bgr24 ? 3 : 1;
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, samples);
                    tif.SetField(TiffTag.BITSPERSAMPLE, format == PixelFormat.Indexed1 ? 1 : 8);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(TiffTag.ROWSPERSTRIP, height);
                    tif.SetField(TiffTag.XRESOLUTION, page.HorizontalResolution > 0 ? page.HorizontalResolution : 96);
                    tif.SetField(TiffTag.YRESOLUTION, page.VerticalResolution > 0 ? page.VerticalResolution : 96);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tif.SetField(TiffTag.PHOTOMETRIC, format == PixelFormat.Indexed1 ? Photometric.MINISWHITE
                        : format == PixelFormat.Gray8 ? Photometric.MINISBLACK : Photometric.RGB);
                    tif.SetField(TiffTag.COMPRESSION, format == PixelFormat.Indexed1 ? Compression.CCITTFAX4 : compression);
                    if (compression == Compression.JPEG && format != PixelFormat.Indexed1)
                    {
                        tif.SetField(TiffTag.JPEGQUALITY, jpegQuality);
                    }

                    BitmapData data = page.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    byte[] src = new byte[data.Stride];
                    byte[] line = new byte[format == PixelFormat.Indexed1 ? (width + 7) / 8 : width * samples];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, src, 0, data.Stride);
                        Array.Clear(line, 0, line.Length);
                        for (int x = 0; x < width; x++)
                        {
                            byte b = src[x * 3], g = src[x * 3 + 1], r = src[x * 3 + 2];
                            int gray = (r * 299 + g * 587 + b * 114) / 1000;
                            if (format == PixelFormat.Indexed1)
                            {
                                if (gray < 128)
                                {
                                    line[x / 8] |= (byte)(0x80 >> (x % 8));
                                }
                            }
                            else if (format == PixelFormat.Gray8)
                            {
                                line[x] = (byte)gray;
                            }
                            else
                            {
                                line[x * 3] = r;
                                line[x * 3 + 1] = g;
                                line[x * 3 + 2] = b;
                            }
                        }
                        tif.WriteScanline(line, y);
                    }
                    page.UnlockBits(data);
                    tif.WriteDirectory();
                }
            }
        }
    }
}

namespace Vintasoft.Imaging.Codecs.ImageFiles.Tiff
{
    public enum TiffCompression
    {
        None,
        CcittGroup4,
        Jpeg
    }

    public class TiffEncoderSettings
    {
        public TiffCompression Compression { get; set; }
        public int JpegQuality { get; set; } = 90;
    }

    public class TiffPage
    {
        private readonly VintasoftImage image;

        internal TiffPage(VintasoftImage img)
        {
            image = img;
        }

        public VintasoftImage GetImage()
        {
            return new VintasoftImage(image.GetAsBitmap(), image.PixelFormat);
        }
    }

    public class TiffPageCollection : List<TiffPage>
    {
        public TiffEncoderSettings EncoderSettings { get; } = new TiffEncoderSettings();

        public void Add(VintasoftImage image)
        {
            Add(new TiffPage(image));
        }
    }

    /// <summary>
    /// A multi-page TIFF file held in memory: read whole when opened, written whole by Save.
    /// </summary>
    public class TiffFile : IDisposable
    {
        public TiffFile()
        {
            Pages = new TiffPageCollection();
        }

        public TiffFile(string filename) : this()
        {
            foreach (VintasoftImage img in TiffCodec.Read(filename))
            {
                Pages.Add(img);
            }
        }

        public TiffPageCollection Pages { get; private set; }

        public void Save(string filename)
        {
            List<Bitmap> bitmaps = new List<Bitmap>();
            foreach (TiffPage page in Pages)
            {
                using (VintasoftImage img = page.GetImage())
                {
                    bitmaps.Add(img.GetAsBitmap());
                }
            }
            TiffCompression compression = Pages.EncoderSettings.Compression;
            TiffCodec.Write(filename, bitmaps,
                compression == TiffCompression.CcittGroup4 ? PixelFormat.Indexed1 : PixelFormat.Bgr24,
                compression == TiffCompression.Jpeg ? BitMiracle.LibTiff.Classic.Compression.JPEG
                    : BitMiracle.LibTiff.Classic.Compression.NONE,
                Pages.EncoderSettings.JpegQuality);
            bitmaps.ForEach(b => b.Dispose());
        }

        public void Dispose()
        {
            Pages.Clear();
        }
    }
}
