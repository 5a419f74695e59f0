// Stand-in for the Magick.NET.SystemDrawing package, which no package registry here serves: the
// one member the splitter calls, an image made from a System.Drawing bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick.Factories;

namespace ImageMagick
{
    public static class ImageFactoryExtensions
    {
        /// <summary>
        /// The bitmap passes to Magick.NET losslessly, as PNG through memory.
        /// </summary>
        public static IMagickImage<TQuantumType> Create<TQuantumType>(this IMagickImageFactory<TQuantumType> self, Bitmap bitmap)
            where TQuantumType : struct, System.IConvertible
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                return self.Create(ms);
            }
        }
    }
}
