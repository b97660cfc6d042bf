/*
 * Sends fixed commands to the page in the embedded browser, one static method per editor action,
 * each calling a global JavaScript function by name. Every call goes through ExecuteScriptAsync,
 * which queues the script and returns at once with no result. Callers therefore cannot tell
 * whether the function exists or succeeded, and scripts run in the order they were queued. Only
 * SetOpenPath passes data, and it builds its own single-quoted string literal.
 */
using CefSharp;

namespace FontProject.Helpers
{
    public class ScriptManager
    {
        public static void AddText(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("addIText();");
        }

        public static void IncreaseFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("increaseFontSize();");
        }

        public static void DecreaseFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("decreaseFontSize();");
        }

        public static void BoldFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("toggleBold();");
        }

        public static void ItalicFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("toggleItalic();");
        }

        public static void UnderlineFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("toggleUnderline();");
        }

        public static void LinethroughFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("toggleLinethrough();");
        }

        public static void OverlineFont(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("toggleOverline();");
        }

        public static void DeleteObject(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("deleteSelected();");
        }

        public static void Copy(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("CopyObject();");
        }

        public static void CutObject(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("CutObject();");
        }

        public static void Paste(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("PasteObject();");
        }

        public static void SelectAllObjects(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("selectAllObjects();");
        }

        public static void MoveLeft(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("MoveLeft();");
        }

        public static void Undo(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("undoObject();");
        }

        public static void Group(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("groupObjects();");
        }

        public static void Ungroup(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("ungroupObjects();");
        }

        public static void Lock(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("lockObject();");
        }

        public static void Unlock(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("unlockObject();");
        }

        public static void Redo(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("redoObject();");
        }

        /// <summary>
        /// OpenHelper.Open, the new-document flow and SaveHelper all call this, so the canvas is
        /// emptied before a load or after a save for a new document.
        /// </summary>
        public static void ClearCanvas(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("clearAllCanvasObjects()");
        }

        public static void SendBackword(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("sendBackwards();");
        }

        public static void SendToBack(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("sendToBack();");
        }

        public static void BringForward(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("bringForward();");
        }

        public static void BringToFront(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("bringToFront();");
        }

        /// <summary>
        /// Always passes 1. SaveHelper calls it after a confirmed save to a chosen or existing
        /// path.
        /// </summary>
        public static void SetIsUpdated(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("setIsUpdated(1);");
        }

        public static void SetOpenPath(IWebBrowser browser, string path)
        {
            // Backslashes become forward slashes so Windows paths need no escaping inside the
            // literal; for example, C:\Designs\a.if becomes C:/Designs/a.if.
            path = path.Replace("\\", "/");
            // Escaping single quotes stops a name such as it's.if from closing the literal early.
            // This step must come after the slash replacement; otherwise the backslash added here
            // would itself turn into a slash and the quote would be left bare.
            path = path.Replace("'", "\\'");
            browser.ExecuteScriptAsync(string.Format("setOpenPathName('{0}');", path));
        }

        public static void CloseAppication(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("CloseApplication();");
        }

        public static void IncreaseFontWidth(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("increaseTextWidth();");
        }

        public static void DecreaseFontWidth(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("descreaseTextWidth();");
        }

        /// <summary>
        /// Leaves opening to the page's own openDocument function, unlike OpenHelper, which loads a
        /// file chosen on the .NET side.
        /// </summary>
        public static void Open(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("openDocument();");
        }

        public static void Save(IWebBrowser browser)
        {
            browser.ExecuteScriptAsync("saveDocument();");
        }

        public static void LeftCharacter(IWebBrowser browser)
        {
            // Triggers a click through jQuery instead of calling a function, so it relies on the
            // page having an element with id btnPreviousLetter.
            browser.ExecuteScriptAsync("$('#btnPreviousLetter').trigger('click');");
        }

        public static void RightCharacter(IWebBrowser browser)
        {
            // Same approach as LeftCharacter, relying on an element with id btnNextLetter.
            browser.ExecuteScriptAsync("$('#btnNextLetter').trigger('click');");
        }
    }
}
