/*
 * Holds the fixed font folder path. On first run, it seeds that folder with the .jd files shipped
 * in Web/Assets beside the executable.
 */
using System.IO;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class FontWriteHelper
    {
        public static string _path = "C:\\xIndiaFont";
        public static bool IsFolderExists()
        {
            return Directory.Exists(_path);
        }

        public static void DefaultWrite()
        {
            // Seeding happens only when the folder is missing. An existing folder, even an empty
            // one, is not refilled, and existing files are never overwritten.
            if (!IsFolderExists())
            {
                Directory.CreateDirectory(_path);
            
                    string assetsPath = Path.Combine(Application.StartupPath, "Web", "Assets");
                    var directory = new DirectoryInfo(assetsPath);
                    var files = directory.GetFiles("*.jd");
                    foreach (var file in files)
                    {
                        var fileContent = File.ReadAllText(file.FullName);
                        File.WriteAllText(Path.Combine(_path, file.Name), fileContent);
                    }
            }
        }
    }
}
