/*
 * Deletes the file at a path, and does nothing when no file exists there.
 */
using System.IO;

namespace FendaRel
{
    public class FileUtils
    {
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
