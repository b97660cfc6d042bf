/*
 * The main window: the editor page Web/index.html in a browser, and the menus that drive it
 * through the helpers. On load it installs the bundled fonts, reads the fonts and, on a first
 * start, writes the user record that activation and font download read.
 */
using CefSharp;
using CefSharp.WinForms;
using FontProject.Entity;
using FontProject.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FontProject
{
    /// <summary>
    /// Builds the menus in the constructor; on click, each item hands the browser to a helper or
    /// ScriptManager action. It also registers PageBridge so the page can call back into the
    /// program. The static fontEntities list is the font state shared by export, the bridge and the
    /// page: OnLoad fills it, and a font download replaces it and asks the page to reload its
    /// fonts.
    /// </summary>
    public class frmIndiaFont : Form
    {
        /// <summary>
        /// Replaced as a whole by OnLoad, DownloadFonts and PageBridge.DownloadFontByID. The export
        /// items name this field inside their lambdas, so they read whichever list it holds at
        /// click time.
        /// </summary>
        public static List<FontEntity> fontEntities = new List<FontEntity>();
        public ChromiumWebBrowser browser;

        public frmIndiaFont()
        {
            Text = "FontProject";
            Icon = Properties.Resources.logo;
            Size = new Size(1200, 800);
            // Uri turns the startup folder into an escaped file: URI, so a path with spaces still
            // loads. Program's allow-file-access-from-files switch lets this local page read other
            // local files.
            browser = new ChromiumWebBrowser(new Uri(Path.Combine(Application.StartupPath, "Web", "index.html")).AbsoluteUri);
            browser.Dock = DockStyle.Fill;
            // Registered in the constructor, before anything has loaded, so the name "bridge" is
            // known when the page binds it.
            browser.JavascriptObjectRepository.Register("bridge", new PageBridge(this), isAsync: true);

            MainMenuStrip = new MenuStrip();
            // Activate opens frmActivation as a modal dialog owned by this window, so the editor
            // waits until that dialog closes.
            MainMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                Submenu("&File",
                    Item("&New", NewCloseHelper.NewPerform),
                    Item("&Open...", Open),
                    Item("&Save", b => SaveHelper.Save(b)),
                    Submenu("&Export",
                        Item("PNG", b => ExportHelper.Export(b, fontEntities, "PNG")),
                        Item("JPG", b => ExportHelper.Export(b, fontEntities, "JPG")),
                        Item("SVG", b => ExportHelper.Export(b, fontEntities, "SVG")),
                        Item("PDF", b => ExportHelper.Export(b, fontEntities, "PDF"))),
                    Item("&Print...", PrintHelper.Print),
                    Item("E&xit", ScriptManager.CloseAppication)),
                Submenu("&Edit",
                    Item("&Undo", ScriptManager.Undo),
                    Item("&Redo", ScriptManager.Redo),
                    Item("Cu&t", ScriptManager.CutObject),
                    Item("&Copy", ScriptManager.Copy),
                    Item("&Paste", ScriptManager.Paste),
                    Item("&Delete", ScriptManager.DeleteObject),
                    Item("Select &All", ScriptManager.SelectAllObjects)),
                Submenu("&Text",
                    Item("&Add Text", ScriptManager.AddText),
                    Item("&Increase Font Size", ScriptManager.IncreaseFont),
                    Item("&Decrease Font Size", ScriptManager.DecreaseFont),
                    Item("&Bold", ScriptManager.BoldFont),
                    Item("It&alic", ScriptManager.ItalicFont),
                    Item("&Underline", ScriptManager.UnderlineFont),
                    Item("&Line-through", ScriptManager.LinethroughFont),
                    Item("&Overline", ScriptManager.OverlineFont),
                    Item("Increase Text &Width", ScriptManager.IncreaseFontWidth),
                    Item("Decrease Text W&idth", ScriptManager.DecreaseFontWidth),
                    Item("&Previous Letter", ScriptManager.LeftCharacter),
                    Item("&Next Letter", ScriptManager.RightCharacter)),
                Submenu("&Arrange",
                    Item("&Group", ScriptManager.Group),
                    Item("&Ungroup", ScriptManager.Ungroup),
                    Item("&Lock", ScriptManager.Lock),
                    Item("U&nlock", ScriptManager.Unlock),
                    Item("Bring &Forward", ScriptManager.BringForward),
                    Item("Bring to F&ront", ScriptManager.BringToFront),
                    Item("Send &Backward", ScriptManager.SendBackword),
                    Item("Send to Bac&k", ScriptManager.SendToBack),
                    Item("&Move Left", ScriptManager.MoveLeft)),
                Submenu("F&onts", Item("&Download Fonts", DownloadFonts)),
                Submenu("&Help", Item("&Activate...", b => new frmActivation().ShowDialog(this)))
            });
            // The Fill browser is added before the menu strip. The control added last is laid out
            // first, so the strip takes the top and the browser fills the rest rather than lying
            // under the menu.
            Controls.Add(browser);
            Controls.Add(MainMenuStrip);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FontWriteHelper.DefaultWrite();
            fontEntities = FontHelper.GetFonts();
            // The record is written only when GetUserDetails returns null. It carries this
            // machine's key, leaves IsActivated at false, and gets the same current time for both
            // dates.
            if (ManageUserDetailHelper.GetUserDetails() == null)
                ManageUserDetailHelper.ManageData(new UserEntity { MachineKey = Utility.MACHINE_KEY }, DateTime.Now, DateTime.Now);
        }

        private static ToolStripMenuItem Submenu(string text, params ToolStripItem[] items)
        {
            return new ToolStripMenuItem(text, null, items);
        }

        private ToolStripMenuItem Item(string text, Action<IWebBrowser> action)
        {
            // The handler reads the browser field when the item is clicked, so every item acts on
            // the one browser the constructor made.
            return new ToolStripMenuItem(text, null, (sender, e) => action(browser));
        }

        private static void Open(IWebBrowser browser)
        {
            var file = OpenHelper.ReadOpenFileText();
            // A null or empty Path skips opening; the FileEntity's DialogResult and FileContent
            // are not looked at here.
            if (!string.IsNullOrEmpty(file.Path))
                OpenHelper.Open(browser, file.Path);
        }

        /// <summary>Downloads the user's fonts, then has the page list them.</summary>
        private static void DownloadFonts(IWebBrowser browser)
        {
            DownloadFontHelper.DownloadFont();
            // The list is replaced before loadFonts() is queued, so a page that then reads fonts
            // through the bridge's GetFonts gets the new list. ExecuteScriptAsync returns without
            // waiting for the script to run.
            fontEntities = FontHelper.GetFonts();
            browser.ExecuteScriptAsync("loadFonts();");
        }
    }
}
