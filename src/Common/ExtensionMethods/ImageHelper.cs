/*
 * Loads an image file into a WPF BitmapImage by decoding it with System.Drawing, re-encoding it as
 * BMP in memory and loading that buffer; any failure returns null.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace DDTool.UI.Common.ExtensionMethods
{
    public static class ImageHelper
    {
        public static BitmapImage? GetBitmapImage(this string filePath)
        {
            try
            {
                using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                using var image = new Bitmap(fileStream);
                using var memoryStream = new MemoryStream();

                // Saving leaves the stream position at its end, which is why the stream is rewound
                // before WPF reads it.
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);

                BitmapImage bitmapImage = new();
                bitmapImage.BeginInit();
                // OnLoad makes EndInit read the whole stream at once, so the image stays usable
                // after the memory stream is disposed on return.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                memoryStream.Seek(0, SeekOrigin.Begin);
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
