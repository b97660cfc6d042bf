/*
 * Lists the file names in the Basic and Advanced shape folders under the application's Web\Shapes
 * directory. Each name keeps its extension and drops its folder path. Both methods do the same
 * work on different folders: a missing folder makes GetFiles throw DirectoryNotFoundException, and
 * an empty folder gives an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;


namespace FontProject.Helpers
{
    public class ShapeHelper
    {
        public static List<string> GetBasicShapes()
        {
            List<string> shapesName = new List<string>();
            var shappesPath = Path.Combine(Application.StartupPath, "Web", "Shapes", "Basic");
            DirectoryInfo d = new DirectoryInfo(shappesPath);
            // "*.*" matches every file whatever its extension, and subfolders are not searched.
            var shapesFile = d.GetFiles("*.*");
            foreach (var file in shapesFile)
                shapesName.Add(file.Name);
            return shapesName;
        }

        public static List<string> GetAdvanceShapes()
        {
            List<string> shapesName = new List<string>();
            var shappesPath = Path.Combine(Application.StartupPath, "Web", "Shapes", "Advanced");
            DirectoryInfo d = new DirectoryInfo(shappesPath);
            var shapesFile = d.GetFiles("*.*");
            foreach (var file in shapesFile)
                shapesName.Add(file.Name);
            return shapesName;
        }
    }
}
