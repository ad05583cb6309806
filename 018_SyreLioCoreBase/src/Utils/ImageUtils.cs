/*
 * Returns the path of a device icon PNG kept in a folder under local application data, building
 * the file only when it is missing. Building parses a hex string into bytes, writes them to the
 * target file, reloads that as a bitmap, makes the bottom-left pixel's colour transparent, centers
 * the image on a 22 by 16 canvas and saves the result over the same file. Failures are logged and
 * give an empty string instead of a path.
 */
using Common.Logging;
using System;
using System.Linq;
using System.IO;
using System.Drawing;

namespace SyreLio.Core.Base.Utils
{
    public static class ImageUtils
    {
        static readonly ILog log = LogManager.GetLogger(typeof(ImageUtils));

        /// <summary>
        /// Returns the new file's path, or an empty string when the data is blank or building the
        /// image throws.
        /// </summary>
        static string CreateIconFileFromString(string bitmapData, string iconName)
        {
            if (string.IsNullOrWhiteSpace(bitmapData))
            {               
                log.Warn(string.Format("Cannot create image file {0} from null or empty string", iconName));
                return string.Empty;             
            }

            string iconFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", "Device Icons");
            if (!Directory.Exists(iconFolderPath))
            {
                Directory.CreateDirectory(iconFolderPath);
            }
            string filePath = Path.Combine(iconFolderPath, iconName + ".png");

            try
            {
                // 22 by 16 is the fixed canvas size the icon is centered on.
                CreateImageFileWithBorder(bitmapData, filePath, 22, 16);
            }
            catch
            {
                log.Warn(string.Format("Failed to create image file {0} from string {1}", iconName, bitmapData));
                return string.Empty;
            }
            return filePath;
        }

        /// <summary>
        /// An icon already saved under iconName is returned as is, without looking at bitmapData.
        /// </summary>
        public static string GetIconFileName(string bitmapData, string iconName)
        {
            string iconFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", "Device Icons");
            if (Directory.Exists(iconFolderPath))
            {
                string filePath = Path.Combine(iconFolderPath, iconName + ".png");
                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }

            return CreateIconFileFromString(bitmapData, iconName);
            
        }

        private static void CreateImageFileWithBorder(string bitmapData, string filePath, int newWidth, int newHeight)
        {
            // The raw bytes go to disk first because the Bitmap is then loaded from that path.
            byte[] bmp = StringToByteArray(bitmapData);
            File.WriteAllBytes(filePath, bmp);

            Bitmap oldBitmap = new Bitmap(filePath);
            
            // The bottom-left pixel's colour is treated as background and made transparent
            // everywhere in the image.
            var backgroundColorArgb = oldBitmap.GetPixel(0, oldBitmap.Height - 1);
            oldBitmap.MakeTransparent(backgroundColorArgb);
            
            Bitmap newBitmap = AddBorder(oldBitmap, newWidth, newHeight);
            // Disposed before Save because a Bitmap loaded from a file keeps that file locked.
            oldBitmap.Dispose();
            oldBitmap = null;
            newBitmap.Save(filePath);
            newBitmap.Dispose();
            newBitmap = null;
        }

        /// <summary>
        /// Reads two hex digits per byte at each even index, e.g. "0AFF" gives 0x0A, 0xFF; a
        /// non-hex digit or an odd length throws, which the caller's catch turns into an empty
        /// string.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        private static Bitmap AddBorder(Bitmap originalImage, int newWidth, int newHeight)
        {            
            var newImage = new Bitmap(newWidth, newHeight);           
            // Offsets center the image, e.g. 16 by 16 on 22 by 16 gives x 3 and y 0; a larger
            // image gets negative offsets and is clipped.
            var xPos = (newWidth - originalImage.Width) / 2;
            var yPos = (newHeight - originalImage.Height) / 2;          
            
            var graphics = System.Drawing.Graphics.FromImage(newImage);
            graphics.DrawImage(originalImage, xPos, yPos, originalImage.Width, originalImage.Height);
            graphics.Dispose();

            return newImage;
        }
    }
}
