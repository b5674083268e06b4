using System.IO;

namespace Valnenix.IO
{
    /// <summary>
    /// File helpers shared by the suite.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// Tells whether a file exists at the path.
        /// </summary>
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Deletes the file at the path; a read-only file is made writable first.
        /// </summary>
        public static void DeleteFile(string path)
        {
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }
    }
}
