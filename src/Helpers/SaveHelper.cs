/*
 * Saves the canvas to a design file. Save asks the page's getDatalessJson() for a JSON FileEntity
 * that holds the content and the path the design was opened from. It passes this, on the caller's
 * synchronization context, to SaveLandaRaFile. That method writes to the known path, or asks for
 * a path through a save dialog on an STA thread when there is none. After a confirmed save it
 * either clears the canvas for a new document or tells the page the new path and marks it updated;
 * a cancelled dialog, or a file that can't be written, leaves the page untouched. A failed script
 * or a file that can't be written is told in a message box.
 */
using CefSharp;
using FontProject.Entity;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class SaveHelper
    {
        public static void Save(IWebBrowser browser, bool isNewAfterSave = false)
        {
            var task = browser.EvaluateScriptAsync("getDatalessJson()");
            task.ContinueWith(t =>
            {
                if (t.IsFaulted || !t.Result.Success)
                    System.Windows.Forms.MessageBox.Show("Error while saving.");
                if (!t.IsFaulted)
                {
                    var response = t.Result;
                    if(response.Success)
                        SaveLandaRaFile(browser, response.Result.ToString(), isNewAfterSave);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void SaveLandaRaFile(IWebBrowser browser, string result, bool isNewAfterSave = false)
        {
            var data = JsonConvert.DeserializeObject<FileEntity>(result);
            FileEntity fi = SaveFontFile(data.FileContent, data.Path);
            if (fi.DialogResult == DialogResult.OK)
            {
                // isNewAfterSave is set by the new-document flow, where the saved canvas is
                // discarded instead of keeping its path.
                if (isNewAfterSave)
                    ScriptManager.ClearCanvas(browser);
                else
                {
                    ScriptManager.SetOpenPath(browser, fi.Path);
                    ScriptManager.SetIsUpdated(browser);
                }
            }
        }

        public static FileEntity SaveFontFile(string result, string path)
        {
            FileEntity file = new FileEntity();
            // Runs on its own STA thread because the dialog in SaveFileInvoker needs one. Join
            // ensures file holds its final value before it is returned.
            Thread t = new Thread(() =>
            {
                try
                {
                    // A known path is overwritten without a dialog and counts as a confirmed save.
                    if (!string.IsNullOrEmpty(path))
                    {
                        File.WriteAllText(path, string.Empty);
                        File.WriteAllText(path, result);
                        file.Path = path;
                        file.DialogResult = DialogResult.OK;
                    }
                    else
                        file = SaveFileInvoker(result);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            return file;
        }

        private static FileEntity SaveFileInvoker(string result)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = "C:\\";
            saveFileDialog.Title = "Save LandaRa File";
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = "if";
            saveFileDialog.Filter = "LandaRa Files (*.if)|*.if";
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;
            FileEntity fileEntity = new FileEntity();

            // The dialog result is kept so callers can tell a cancel from a save; on cancel, Path
            // stays unset.
            fileEntity.DialogResult = saveFileDialog.ShowDialog();
            if (fileEntity.DialogResult == DialogResult.OK)
            {
                fileEntity.Path = saveFileDialog.FileName;
                // OpenFile creates the chosen file, or truncates it if it already exists.
                Stream fileStream = saveFileDialog.OpenFile();
                StreamWriter streamWriter = new StreamWriter(fileStream);
                streamWriter.Write(result);
                streamWriter.Close();
                fileStream.Close();
            }
            return fileEntity;
        }
    }
}
