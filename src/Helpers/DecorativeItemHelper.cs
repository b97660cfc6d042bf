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
            string svgPath = string.Format(@"{0}\Web\DecorativeItem\General", Application.StartupPath);
            var directory = new DirectoryInfo(svgPath);
            var files = directory.GetFiles("*.*");

            foreach (var file in files)
                decorativeItems.Add(file.Name);
            return decorativeItems;
        }

        public static List<string> GetDividerDecorativeItems()
        {
            var decorativeItems = new List<string>();
            string svgPath = string.Format(@"{0}\Web\DecorativeItem\Dividers", Application.StartupPath);
            var directory = new DirectoryInfo(svgPath);
            var files = directory.GetFiles("*.*");

            foreach (var file in files)
                decorativeItems.Add(file.Name);
            return decorativeItems;
        }
    }
}
