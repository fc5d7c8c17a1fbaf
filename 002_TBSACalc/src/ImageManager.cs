/*
 * Stores one PNG per area name in an Images folder under the app data directory, which is created
 * when the class is first used; saving overwrites, while loading and deleting quietly ignore
 * errors.
 */
using SkiaSharp;
using System.IO;
using Xamarin.Essentials;

namespace TBSACalc
{
    internal static class ImageManager
    {
        private static readonly string Folder;

        static ImageManager()
        {
            Folder = Path.Combine(FileSystem.AppDataDirectory, "Images");
            Directory.CreateDirectory(Folder);
        }

        #region Private helpers
        /// <summary>
        /// Each area name maps to exactly one file, so saving the same area twice replaces the
        /// earlier image.
        /// </summary>
        private static string GetAreaPath(string area)
        {
            return Path.Combine(Folder, area + ".png");
        }

        public static string[] Files => Directory.GetFiles(Folder);
        #endregion

        #region Public methods
        public static void SaveImage(string area, SKBitmap bitmap)
        {
            if (area == null) return;
            if (bitmap == null) return;
            using (FileStream stream = File.Open(GetAreaPath(area), FileMode.Create))
                bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
        }

        public static SKBitmap LoadImage(string area)
        {
            try
            {
                // A missing or unreadable file yields null rather than an exception, so callers
                // must check the result.
                return SKBitmap.Decode(GetAreaPath(area));
            }
            catch
            {
            }
            return null;
        }

        public static void DeleteImage(string area)
        {
            try
            {
                File.Delete(GetAreaPath(area));
            }
            catch
            {
            }
        }

        public static void DeleteAll()
        {
            // Removes every file in the folder, not only the ones named after areas, and leaves
            // the folder itself in place.
            foreach (string file in Files) File.Delete(file);
        }
        #endregion
    }
}
