using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace SyreLio.Core.UI.Skinnable
{
    public static class BitmapExtender
    {
        /// <summary>
        /// Cache keyed by lower-cased file name; the directory is not part of the key, so the first
        /// directory that loads a name serves it for every later caller.
        /// </summary>
        public static readonly Hashtable Images = new Hashtable();

        /// <summary>
        /// Load a bitmap from a file.
        /// </summary>
        /// <param name="rootDir">The directory where bitmaps are expected to be found
        /// (e.g. AppDomain.CurrentDomain.BaseDirectory).</param>
        /// <param name="imageNameExt">The name and extension of the image file.</param>
        /// <returns></returns>
        public static Bitmap FromImageFile(string rootDir, string imageNameExt)
        {
            // Lower-casing makes lookups case-insensitive, as Windows file names are.
            imageNameExt = imageNameExt.ToLower();
            if (Images.ContainsKey(imageNameExt))
                return (Bitmap)Images[imageNameExt];

            string fullFileName = Path.Combine(rootDir, imageNameExt);

            // A missing file is not cached, so later calls look for it again.
            if (!File.Exists(fullFileName))
                return null;

            Bitmap image;
            // Copying into a new Bitmap lets the file handle close when the loaded image is
            // disposed.
            using (var fileImage = Image.FromFile(fullFileName))
                image = new Bitmap(fileImage);
            Images.Add(imageNameExt, image);

            return image;
        }
    }
}
