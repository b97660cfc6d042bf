/*
 * Lists background image file names from Web/Background/Small under the startup folder, always
 * with "_1.png" first.
 */
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class BackgroundHelper
    {
        public static List<string> GetBackgroundItems()
        {
            var backgrounds = new List<string>();
            // This name is added unconditionally and skipped in the loop. It therefore appears
            // exactly once and first, even if the file itself is missing.
            backgrounds.Add("_1.png");
            string backgroundPath = Path.Combine(Application.StartupPath, "Web", "Background", "Small");
            var directory = new DirectoryInfo(backgroundPath);
            var files = directory.GetFiles("*.*");

            foreach (var file in files)
            {
                if (file.Name != "_1.png")
                    backgrounds.Add(file.Name);
            }

            return backgrounds;
        }
    }
}
