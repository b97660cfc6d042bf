/*
 * Starts the editor: the browser with file access for the page's own files, then the main window.
 */
using CefSharp;
using System;
using System.Windows.Forms;

namespace FontProject
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var settings = new CefSettings();
            settings.CefCommandLineArgs.Add("allow-file-access-from-files", "1");
            Cef.Initialize(settings);

            Application.EnableVisualStyles();
            Application.Run(new frmIndiaFont());
            Cef.Shutdown();
        }
    }
}
