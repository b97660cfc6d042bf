/*
 * Reads the fonts: a font text is "name|base64 font|machine key" encrypted with
 * EncryptionDecryptionHelper, as a .jd file holds it and as the web service sends it. A text that
 * does not decrypt gives empty fields.
 */
using FontProject.Entity;
using FontProject.Helpers;
using System.IO;

namespace FontProject
{
    public class Utility
    {
        public static readonly string MACHINE_KEY = GenerateKey.GetMachineKey();

        public static FontEntityMachine FontDescriptor(string path)
        {
            return FontDescriptorByString64(File.ReadAllText(path));
        }

        public static FontEntityMachine FontDescriptorByString64(string text)
        {
            var font = new FontEntityMachine();
            var parts = EncryptionDecryptionHelper.Decrypt(text).Split(new[] { '|' }, 3);
            if (parts.Length == 3)
            {
                font.FontName = parts[0];
                font.DescryptedFont = parts[1];
                font.MachineKey = parts[2];
            }
            return font;
        }

        public static FontEntity GetFontEntityByFontEntityMachine(FontEntityMachine font)
        {
            return new FontEntity { FontName = font.FontName, DescryptedFont = font.DescryptedFont };
        }
    }
}
