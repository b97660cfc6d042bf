/*
 * Handles starting a new document. It first asks the page whether the canvas has changed, then
 * whether it holds any objects, and only then asks the user whether to save. Each step runs a page
 * script and continues on the caller's synchronization context, so the message box appears on the
 * UI thread. Unchanged or empty canvases are cleared without asking.
 */
using CefSharp;
using System;
using System.Threading.Tasks;

namespace FontProject.Helpers
{
    public class NewCloseHelper
    {
        public static void NewPerform(IWebBrowser browser)
        {
            Task<JavascriptResponse> task = browser.EvaluateScriptAsync("getIsUpdated()");
            task.ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    JavascriptResponse response = t.Result;
                    if (response.Success)
                    {
                        // A null script result converts to false, and the canvas is then cleared.
                        var result = Convert.ToBoolean(response.Result);
                        if (result)
                            GetObjects(browser);
                        else
                            ScriptManager.ClearCanvas(browser);
                    }
                }
            }
            , TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void GetObjects(IWebBrowser browser)
        {
            Task<JavascriptResponse> task = browser.EvaluateScriptAsync("getCanvasObjects()");
            task.ContinueWith(t =>
            {
                // A faulted or failed script leaves the canvas untouched.
                if (!t.IsFaulted)
                {
                    JavascriptResponse response = t.Result;
                    if (response.Success)
                    {
                        // A count of zero or less clears the canvas; a null result converts to 0.
                        var objectCount = Convert.ToInt32(response.Result);
                        if (objectCount > 0)

                            SaveAndOpenNewDocument(browser);
                        else
                            ScriptManager.ClearCanvas(browser);
                    }
                }
            }
            , TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void SaveAndOpenNewDocument(IWebBrowser browser)
        {
            var dr = System.Windows.Forms.MessageBox.Show("Would you like to save file before closing?", "Save", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);

            // Yes saves with isNewAfterSave set, and No clears the canvas. Cancel does nothing and
            // leaves the document open.
            if (dr == System.Windows.Forms.DialogResult.Yes)
                SaveHelper.Save(browser, isNewAfterSave: true);

            else if (dr == System.Windows.Forms.DialogResult.No)
                ScriptManager.ClearCanvas(browser);
        }
    }
}
