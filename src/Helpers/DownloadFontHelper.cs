/*
 * Fetches fonts from the web API for an activated user and saves each font not already loaded as a
 * new encrypted .jd file in the font folder. GetNewFont decodes a font string, skips names already
 * present in the form's font list and stamps the current machine key. It then encrypts
 * "name|font|machineKey". DownloadFont and DownloadFontByID both write that result under a fresh
 * GUID file name. GetPackageFontList only passes the API's list string through, or returns empty
 * for an inactive user.
 */
using FontProject.Entity;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class DownloadFontHelper
    {
        public static bool DownloadFont()
        {
            var user = ManageUserDetailHelper.GetUserDetails();
            if (user.IsActivated)
            {
                var validateEntity = new ValidateEntity();
                validateEntity.MachineKey = user.MachineKey;
                validateEntity.RegistrationID = user.RegistrationID;

                var webFontResult = WebApiManager.GetUserFonts<ValidateEntity>(validateEntity);
                if (webFontResult != null)
                {
                    if (webFontResult.Fonts.Count > 0)
                    {
                        foreach (var item in webFontResult.Fonts)
                        {
                            var newFont = GetNewFont(item);
                            if (newFont.Item1)
                                File.WriteAllText(Path.Combine(FontWriteHelper._path, Guid.NewGuid() + ".jd"), newFont.Item2);
                        }
                    }
                }
            }
            // Returns true whether or not anything was written, including for an inactive user or
            // a null API result.
            return true;
        }

        private static Tuple<bool, string> GetNewFont(string text)
        {

            var fontEntities = frmIndiaFont.fontEntities;

            var newFont = Utility.FontDescriptorByString64(text);
            if (!string.IsNullOrEmpty(newFont.FontName))
            {
                // Matching is by exact, case-sensitive font name.
                var isExits = fontEntities.Select(x => x.FontName).Any(x => x == newFont.FontName);
                if (!isExits)
                {
                    newFont.MachineKey = Utility.MACHINE_KEY;

                    // For example, name "Abc", font data "QUJD" and machine key "K1" give
                    // "Abc|QUJD|K1" before encryption, the layout FontHelper reads back.
                    var file_content = string.Format("{0}|{1}|{2}", newFont.FontName, newFont.DescryptedFont, newFont.MachineKey);
                    var encrypted_file_content = EncryptionDecryptionHelper.Encrypt(file_content);
                    return new Tuple<bool, string>(true, encrypted_file_content);
                }
            }

            return new Tuple<bool, string>(false, string.Empty);
        }


        public static string GetPackageFontList()
        {
            var user = ManageUserDetailHelper.GetUserDetails();
            if (user.IsActivated)
            {
                var validateEntity = new ValidateEntity();
                validateEntity.MachineKey = user.MachineKey;
                validateEntity.RegistrationID = user.RegistrationID;

                var webFontResult = WebApiManager.GetFontList<ValidateEntity>(validateEntity);
                return webFontResult;
            }
            return string.Empty;
        }

        public static bool DownloadFontByID(Guid id)
        {
            // An empty GUID skips the download, and true is returned in every case.
            if (id != Guid.Empty)
            {
                var text = WebApiManager.DownloadFont(id);

                var newFont = GetNewFont(text);
                if (newFont.Item1)
                    File.WriteAllText(Path.Combine(FontWriteHelper._path, Guid.NewGuid() + ".jd"), newFont.Item2);
            }

            return true;
        }
    }
}
