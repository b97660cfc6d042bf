/*
 * Test helpers. The font folder and the web service's fonts lie in temporary folders; the
 * registry lies under HOME, which the test command points at a temporary folder. Editor starts
 * the main window once, on a UI thread of its own, and drives it as a user does: menu clicks,
 * the page's functions and the dialogs.
 */
extern alias WebService;
using FontProject;
using FontProject.Entity;
using FontProject.Helpers;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FontProject.Tests
{
    public static class Folders
    {
        public static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fontproject-" + Guid.NewGuid())).FullName;
        static readonly Lazy<bool> service = new Lazy<bool>(StartWebService);

        static Folders()
        {
            Assert.StartsWith(Path.GetTempPath(), Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        public static string New()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString())).FullName;
        }

        /// <summary>Points the font folder at a new temporary folder, not yet made.</summary>
        public static string NewFontFolder()
        {
            return FontWriteHelper._path = Path.Combine(Root, Guid.NewGuid().ToString());
        }

        /// <summary>The web service stand-in, in this process, serving two of Debian's DejaVu fonts.</summary>
        public static void WebService()
        {
            Assert.True(service.Value);
        }

        static bool StartWebService()
        {
            var fonts = New();
            foreach (var name in new[] { "DejaVuSansMono.ttf", "DejaVuSerif.ttf" })
                File.Copy(Path.Combine("/usr/share/fonts/truetype/dejavu", name), Path.Combine(fonts, name));
            var url = ConfigurationManager.AppSettings["WebUrl"];
            new Thread(() => WebService::WebService.Program.Main(new[] { url, fonts })) { IsBackground = true }.Start();
            Thread.Sleep(1000);
            return true;
        }

        /// <summary>Writes the user record as the start does; only a test may write an activated one.</summary>
        public static void WriteUser(bool isActivated)
        {
            RegistryManager.WriteDefaultEntry();
            var user = new UserEntity { IsActivated = isActivated, MachineKey = Utility.MACHINE_KEY, RegistrationID = Guid.NewGuid() };
            ManageUserDetailHelper.ManageData(user, DateTime.Now, DateTime.Now);
        }
    }

    public class Editor : IDisposable
    {
        public frmIndiaFont Form;
        public UserEntity StartUser;
        public string StartFontFolder = Folders.NewFontFolder();
        readonly Thread program;

        /// <summary>Runs the program's own Main, as the start command does, on a thread of its own.</summary>
        public Editor()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\\\WinX", false);
            program = new Thread(() => typeof(frmIndiaFont).Assembly.EntryPoint.Invoke(null, null));
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            for (int i = 0; i < 100 && Form == null; i++)
            {
                Thread.Sleep(100);
                Form = Application.OpenForms.OfType<frmIndiaFont>().FirstOrDefault();
            }
            WaitFor("$('#fontList option').length", 1L);
            StartUser = ManageUserDetailHelper.GetUserDetails();
        }

        public object Eval(string script)
        {
            var response = Form.browser.EvaluateScriptAsync(script).Result;
            Assert.True(response.Success, response.Message);
            return response.Result;
        }

        public void WaitFor(string script, object expected)
        {
            for (int i = 0; i < 100 && !Equals(Eval(script), expected); i++)
                Thread.Sleep(100);
            Assert.Equal(expected, Eval(script));
        }

        /// <summary>
        /// Clicks the menu item at path, such as "File/Export/PNG". With wait false it does not
        /// wait for the click to end, as a click that opens a dialog ends when the dialog closes.
        /// </summary>
        public void Click(string path, bool wait = true)
        {
            Action click = () => path.Split('/').Aggregate(Form.MainMenuStrip.Items, (items, text) =>
            {
                var item = items.OfType<ToolStripMenuItem>().First(m => m.Text.Replace("&", "") == text);
                if (!item.HasDropDownItems)
                    item.PerformClick();
                return item.DropDownItems;
            });
            if (wait)
                Form.Invoke(click);
            else
                Form.BeginInvoke(click);
        }

        /// <summary>Waits for the window titled title, then runs action on its thread.</summary>
        public static void OnWindow(string title, Action<Form> action)
        {
            Form window = null;
            for (int i = 0; i < 100 && window == null; i++)
            {
                Thread.Sleep(100);
                window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
            }
            window.Invoke(action, window);
        }

        /// <summary>Types path into the file dialog titled title, accepts it and waits for the window to be free.</summary>
        public void ChooseFile(string title, string path)
        {
            OnWindow(title, dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
            Form.Invoke((Action)(() => { }));
        }

        public void Dispose()
        {
            Click("File/Exit");
            Assert.True(program.Join(20000));
        }
    }

    [CollectionDefinition("Editor")]
    public class EditorCollection : ICollectionFixture<Editor>
    {
    }
}
