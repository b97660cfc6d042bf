/*
 * Lists the bare file names found in the General or Dividers folder under Web/DecorativeItem
 * beside the executable. The two methods differ only in the folder they read.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class DecorativeItemHelper
    {
        public static List<string> GetGeneralDecorativeItems()
        {
            var decorativeItems = new List<string>();
            string svgPath = Path.Combine(Application.StartupPath, "Web", "DecorativeItem", "General");
            var directory = new DirectoryInfo(svgPath);
            // GetFiles throws if the folder does not exist. The names keep the order the file
            // system returns, which these methods do not sort.
            var files = directory.GetFiles("*.*");

            foreach (var file in files)
                decorativeItems.Add(file.Name);
            return decorativeItems;
        }

        public static List<string> GetDividerDecorativeItems()
        {
            var decorativeItems = new List<string>();
            string svgPath = Path.Combine(Application.StartupPath, "Web", "DecorativeItem", "Dividers");
            var directory = new DirectoryInfo(svgPath);
            var files = directory.GetFiles("*.*");

            foreach (var file in files)
                decorativeItems.Add(file.Name);
            return decorativeItems;
        }
    }
}
