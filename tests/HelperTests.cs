using FontProject.Entity;
using FontProject.Helpers;
using IndiaFont.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace FontProject.Tests
{
    public class HelperTests
    {
        public HelperTests()
        {
            Folders.NewFontFolder();
        }

        static string FontText(string name, string machineKey)
        {
            return EncryptionDecryptionHelper.Encrypt(string.Format("{0}|{1}|{2}", name, Convert.ToBase64String(Encoding.UTF8.GetBytes(name)), machineKey));
        }

        [Fact]
        public void GetFontsKeepsDefaultAndThisMachinesFontsOnly()
        {
            // The constructor only set the path, so the folder is made here.
            var folder = Directory.CreateDirectory(FontWriteHelper._path).FullName;
            File.WriteAllText(Path.Combine(folder, "a.jd"), FontText("Default", "DEFAULT"));
            File.WriteAllText(Path.Combine(folder, "b.jd"), FontText("Mine", Utility.MACHINE_KEY));
            File.WriteAllText(Path.Combine(folder, "c.jd"), FontText("Other", "another machine"));
            // Plain text that is not encrypted must be skipped without failing GetFonts.
            File.WriteAllText(Path.Combine(folder, "d.jd"), "not a font");

            var fonts = FontHelper.GetFonts();

            // Only the DEFAULT font and this machine's font remain; the other machine's font and
            // the unreadable file are dropped.
            Assert.Equal(new[] { "Default", "Mine" }, fonts.Select(f => f.FontName).OrderBy(n => n));
            // DescryptedFont holds the middle, base64 part of the decrypted text.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("Mine")), fonts.Single(f => f.FontName == "Mine").DescryptedFont);
        }

        [Fact]
        public void AppendFontsEmbedsOnlyTheFontsTheSvgUses()
        {
            var fonts = new List<FontEntity>
            {
                new FontEntity { FontName = "Used", DescryptedFont = "VVNFRA==" },
                new FontEntity { FontName = "Unused", DescryptedFont = "VU5VU0VE" }
            };

            var svg = SVGParser.AppendFonts(fonts, "<svg><defs></defs><text font-family=\"Used\">A</text></svg>");

            // The style goes into the SVG's existing defs and holds only the font named in a
            // font-family attribute.
            Assert.Contains("<defs><style><![CDATA[@font-face {font-family: \"Used\";src:url(\"data:font/opentype;base64,VVNFRA==\");}]]></style>", svg);
            Assert.DoesNotContain("VU5VU0VE", svg);
            // With no defs, the style is put straight after the opening svg tag, and that tag
            // keeps its attributes.
            Assert.StartsWith("<svg a=\"b\"><style><![CDATA[@font-face", SVGParser.AppendFonts(fonts, "<svg a=\"b\"><text>Used</text></svg>"));
        }

        [Fact]
        public void GetImageReplacedInlinesLocalImagesOnly()
        {
            // The space in the name becomes %20 in the file URI, so the helper has to unescape the
            // path to find the file.
            var image = Path.Combine(Folders.New(), "a b.png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            var svg = string.Format("<image xlink:href=\"{0}\"/><image xlink:href=\"data:image/png;base64,AAAA\"/><image xlink:href=\"file:///missing.png\"/>", new Uri(image).AbsoluteUri);

            // The local file becomes a data URL of its bytes (1, 2, 3 give AQID). A data URL and a
            // file that does not exist are left as they are.
            Assert.Equal("<image xlink:href=\"data:image/png;base64,AQID\"/><image xlink:href=\"data:image/png;base64,AAAA\"/><image xlink:href=\"file:///missing.png\"/>",
                ImageReplaceHelper.GetImageReplaced(svg));
        }

        [Fact]
        public void SavedDesignFileReadsBackTheSame()
        {
            // An apostrophe in the path and quotes in the content check that neither is changed on
            // the way to the file and back.
            var path = Path.Combine(Folders.New(), "it's.if");
            var content = "{\"objects\":[{\"text\":\"it's \\\"quoted\\\"\"}]}";

            var saved = SaveHelper.SaveFontFile(content, path);

            Assert.Equal(System.Windows.Forms.DialogResult.OK, saved.DialogResult);
            Assert.Equal(content, OpenHelper.ReadOpenFile(path));
        }

        [Fact]
        public void UserRecordReadsBackFromTheRegistry()
        {
            var user = new UserEntity { IsActivated = true, MachineKey = "key", RegistrationID = Guid.NewGuid() };
            var openDate = new DateTime(2026, 1, 2, 3, 4, 5);

            // The default entry is written first, so the key exists before ManageData writes the
            // record.
            RegistryManager.WriteDefaultEntry();
            ManageUserDetailHelper.ManageData(user, openDate, openDate.AddDays(-1));
            var read = ManageUserDetailHelper.GetUserDetails();

            // The dates come back equal to the second, with the open date and the installation
            // date each in its own value.
            Assert.Equal(new object[] { true, "key", user.RegistrationID, openDate, openDate.AddDays(-1) },
                new object[] { read.IsActivated, read.MachineKey, read.RegistrationID, read.OpenDate, read.InstallationDate });
        }

        [Fact]
        public void GetPdfStringGivesAPdf()
        {
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\"><rect width=\"200\" height=\"100\" fill=\"red\"/></svg>";

            // GetPdfString gives the PDF as base64, so it is decoded before the header is checked.
            var pdf = Convert.FromBase64String(PdfHelper.GetPdfString(svg));

            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }
    }

    public class LicenceTests
    {
        public LicenceTests()
        {
            Folders.WebService();
            Directory.CreateDirectory(Folders.NewFontFolder());
            frmIndiaFont.fontEntities = new List<FontEntity>();
        }

        [Fact]
        public void ActivateRefusesAnyKey()
        {
            Folders.WriteUser(isActivated: false);

            Assert.False(ActivationHelper.Activate("ABCD", "EFGH", "IJKL", "MNOP"));
            Assert.False(ManageUserDetailHelper.GetUserDetails().IsActivated);
        }

        [Fact]
        public void DownloadFontDoesNothingUntilActivated()
        {
            Folders.WriteUser(isActivated: false);

            DownloadFontHelper.DownloadFont();

            // Without activation nothing is written, and the package list is empty.
            Assert.Empty(Directory.GetFiles(FontWriteHelper._path));
            Assert.Equal(string.Empty, DownloadFontHelper.GetPackageFontList());
        }

        [Fact]
        public void DownloadFontWritesTheUsersFontsBoundToThisMachine()
        {
            Folders.WriteUser(isActivated: true);

            DownloadFontHelper.DownloadFont();

            Assert.Equal(new[] { "DejaVuSansMono", "DejaVuSerif" }, FontHelper.GetFonts().Select(f => f.FontName).OrderBy(n => n));
            Assert.All(Directory.GetFiles(FontWriteHelper._path), file => Assert.Equal(Utility.MACHINE_KEY, Utility.FontDescriptor(file).MachineKey));
        }

        [Fact]
        public void DownloadFontByIDInstallsTheChosenFontUnlessInstalled()
        {
            Folders.WriteUser(isActivated: true);
            var serif = Newtonsoft.Json.Linq.JArray.Parse(DownloadFontHelper.GetPackageFontList()).Single(f => (string)f["FontName"] == "DejaVuSerif");

            DownloadFontHelper.DownloadFontByID((Guid)serif["ID"]);
            // Reloading the installed fonts lets the second call see that the font is already
            // installed.
            frmIndiaFont.fontEntities = FontHelper.GetFonts();
            DownloadFontHelper.DownloadFontByID((Guid)serif["ID"]);
            DownloadFontHelper.DownloadFont();

            // Exactly two names: the chosen font was not written twice, and DownloadFont added
            // only the other one.
            Assert.Equal(new[] { "DejaVuSansMono", "DejaVuSerif" }, FontHelper.GetFonts().Select(f => f.FontName).OrderBy(n => n));
        }
    }
}
