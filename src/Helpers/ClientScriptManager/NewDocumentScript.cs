/*
 * Starts a new document. It asks the page for its object count and, on the caller's
 * synchronization context, clears the canvas at once if it is empty, or otherwise asks whether to
 * save first. Yes saves with isNewAfterSave, so SaveHelper clears the canvas only after a
 * confirmed save. No clears without saving, and Cancel leaves everything as it is.
 */
using CefSharp;
using CefSharp.WinForms;
using FontProject.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FontProject.Helpers.ClientScriptManager
{
    public class NewDocumentScript
    {
        /// <summary>
        /// Create new document.
        /// If the canvas holds objects, offer to save before clearing it;
        /// otherwise clear it directly.
        /// </summary>
        /// <param name="browser">Chromium Browser</param>
        public static void newToolStripMenuItem_Click(ChromiumWebBrowser browser)
        {
            var task = browser.EvaluateScriptAsync("getCanvasObjects()");
            task.ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    var response = t.Result;
                    if (response.Success)
                    {
                        // The script result arrives as an object; Convert.ToInt32 turns a
                        // JavaScript number such as 3 into 3, and null into 0.
                        int count = Convert.ToInt32(response.Result);

                        //Save and open new one
                        if (count > 0)
                            SaveAndOpenNewDocument(browser);
                        else//Normal Open
                            ScriptManager.ClearCanvas(browser);
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void SaveAndOpenNewDocument(ChromiumWebBrowser browser)
        {
            DialogResult result = MessageBox.Show("Would you like to save file before closing?", "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // After Yes, cancelling the save dialog leaves the canvas unchanged, because
            // SaveHelper clears only on OK.
            if (result == DialogResult.Yes) SaveHelper.Save(browser, true);
            else if (result == DialogResult.No) ScriptManager.ClearCanvas(browser);
        }
    }
}
