/*
 * Writes WPF bitmap images to PNG files. One overload encodes a single BitmapSource directly with
 * the WPF PNG encoder. The other converts two sources to GDI+ bitmaps through GetBitmap and stacks
 * them vertically on one canvas before saving. Both open the target with FileMode.Create, so an
 * existing file is overwritten.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    internal static class BitmapHelper
    {
        public static void SaveBitmapSourceToFile(System.Windows.Media.Imaging.BitmapSource top,
                                                  System.Windows.Media.Imaging.BitmapSource bottom, string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                using Bitmap topBitmap = GetBitmap(top), bottomBitmap = GetBitmap(bottom);
                using Bitmap bitmap = new Bitmap(top.PixelWidth, top.PixelHeight + bottom.PixelHeight, PixelFormat.Format32bppArgb);
                // The canvas just created takes its width from the top image only and its height
                // as the sum of both; for a 100×40 top and a 100×60 bottom it is 100×100.
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.DrawImage(topBitmap, new Rectangle(new Point(0, 0), topBitmap.Size),
                                new Rectangle(new Point(0, 0), topBitmap.Size), GraphicsUnit.Pixel);
                    // The bottom image starts right below the top image's last row.
                    g.DrawImage(bottomBitmap, new Rectangle(new Point(0, topBitmap.Height), bottomBitmap.Size),
                                new Rectangle(new Point(0, 0), bottomBitmap.Size), GraphicsUnit.Pixel);
                }

                // Saving comes after the Graphics object is disposed, so all drawing is finished
                // before the PNG is written.
                bitmap.Save(stream, ImageFormat.Png);
            }
        }

        public static void SaveBitmapSourceToFile(System.Windows.Media.Imaging.BitmapSource source, string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(source));
                encoder.Save(stream);
            }
        }

        private static Bitmap GetBitmap(System.Windows.Media.Imaging.BitmapSource source)
        {
            Bitmap bmp = new Bitmap(source.PixelWidth, source.PixelHeight);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size),
                                                                  ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            // Int32Rect.Empty copies the whole source, and the buffer size is rows times the
            // locked stride. The bytes arrive in the source's own pixel layout, so the result
            // matches Format32bppArgb only for a 32-bit BGRA source.
            source.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }
    }
}
