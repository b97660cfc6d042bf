/*
 * Loads a saved design into the browser canvas. Open reads the file text and clears the canvas. It
 * then, on a background task, passes the text and its path to the page's _loadJSON function as
 * single-quoted JavaScript string literals. ReadOpenFile is the shared file reader.
 * ReadOpenFileText shows an open dialog on its own thread and returns the chosen path and content,
 * leaving both unset when the user cancels.
 */
using CefSharp;
using FontProject.Entity;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class OpenHelper
    {
        public static void Open(IWebBrowser browser, string path)
        {
            var result = ReadOpenFile(path);
            ScriptManager.ClearCanvas(browser);
            // The clear script is queued before the load script, so the canvas is emptied before
            // the file content arrives.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // JsonConvert.ToString with a single-quote delimiter escapes quotes, backslashes
                // and newlines, so both the content and the path arrive intact inside the script.
                browser.ExecuteScriptAsync(string.Format("_loadJSON({0}, {1});", JsonConvert.ToString(result, '\''), JsonConvert.ToString(path, '\'')));
            });
        }

        public static string ReadOpenFile(string path)
        {
            var result = System.IO.File.ReadAllText(path);
            return result.Replace("'", "'");
        }

        public static Entity.FileEntity ReadOpenFileText()
        {
            FileEntity fileEntity = new FileEntity();
            // Windows Forms file dialogs need a single-threaded apartment thread. Join blocks the
            // caller until the dialog closes, so fileEntity is fully filled in before it is
            // returned.
            Thread t = new Thread(() =>
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.InitialDirectory = "C:\\";
                openFileDialog.Title = "Open LandaRa File";
                openFileDialog.CheckPathExists = true;
                openFileDialog.DefaultExt = "pdf";
                openFileDialog.Filter = "LandaRa Files (*.if)|*.if";
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;

                var result = openFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    fileEntity.Path = openFileDialog.FileName;
                    fileEntity.FileContent = ReadOpenFile(openFileDialog.FileName);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            return fileEntity;
        }
    }
}
