/*
 * Loads every .jd file in the font folder through Utility.FontDescriptor and converts the accepted
 * ones to FontEntity. A file is accepted only if its font body is non-empty and its machine key is
 * "DEFAULT" or this machine's key.
 */
using FontProject.Entity;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace FontProject.Helpers
{
    public class FontHelper
    {
        public static List<FontEntity> GetFonts()
        {
            var fontEntities = new List<FontEntity>();

            var directory = new DirectoryInfo(FontWriteHelper._path);
            var files = directory.GetFiles("*.jd");
            for (int i = 0; i < files.Length; i++)
            {
                var fontEntityWithMachineKey = Utility.FontDescriptor(files[i].FullName);

                // Files with an empty machine key or empty font data are skipped silently, just
                // like files bound to another machine. The result keeps the order GetFiles
                // returns.
                if (!string.IsNullOrEmpty(fontEntityWithMachineKey.MachineKey))
                {
                    if (!string.IsNullOrEmpty(fontEntityWithMachineKey.DescryptedFont))
                    {
                        if (fontEntityWithMachineKey.MachineKey == "DEFAULT" || fontEntityWithMachineKey.MachineKey == Utility.MACHINE_KEY)
                        {
                            var fontEntity = Utility.GetFontEntityByFontEntityMachine(fontEntityWithMachineKey);
                            fontEntities.Add(fontEntity);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            return fontEntities;
        }
    }
}
