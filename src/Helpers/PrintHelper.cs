/*
 * Prints the canvas as an image. Print asks the page's rasterize() for a PNG data URL; when the
 * script succeeds, the continuation runs on the caller's synchronization context and hands the
 * string to PrintDocument. PrintDocument decodes the base64 into an image, scales it to the page
 * margins in landscape, and prints only if the preview dialog returns OK. PrintPage runs the same
 * path on a dedicated STA thread and blocks until it ends.
 */
using CefSharp;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class PrintHelper
    {
        public static void Print(IWebBrowser browser)
        {
            RunPngDownloadTask(browser);
        }

        private static void RunPngDownloadTask(IWebBrowser browser, bool isNewAfterSave = false)
        {
            var task = browser.EvaluateScriptAsync("rasterize()");
            // A faulted task or an unsuccessful script result is told in a message box, and
            // nothing is shown or printed.
            task.ContinueWith(t =>
            {
                if (t.IsFaulted || !t.Result.Success)
                    System.Windows.Forms.MessageBox.Show("Error while printing.");
                if (!t.IsFaulted)
                {
                    var response = t.Result;
                    if(response.Success)
                        PrintDocument(response.Result.ToString());
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void PrintPage(string data)
        {
            Thread t = new Thread(() =>
            {
                PrintDocument(data);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
        }

        public static void PrintDocument(string data)
        {
            System.Drawing.Image img;
            PrintDocument pd = new PrintDocument();
            // Only this exact PNG prefix is removed. A data URL with any other prefix reaches
            // FromBase64String unchanged and throws a FormatException.
            data = data.Replace("data:image/png;base64,", string.Empty);
            byte[] bitmapData = Convert.FromBase64String(data);
            // GDI+ reads the stream for as long as the image lives, so it stays open.
            img = System.Drawing.Image.FromStream(new System.IO.MemoryStream(bitmapData));

            pd.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                // DrawImage stretches the image to fill the margin rectangle, so the printed
                // aspect ratio follows the page margins rather than the canvas.
                e.Graphics.DrawImage(img, e.MarginBounds);
            };

            pd.DefaultPageSettings.Landscape = true;
            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = pd;
            printPreviewDialog.Icon = Properties.Resources.logo;
            printPreviewDialog.WindowState = FormWindowState.Maximized;
            // Mono's preview gives its Print button no action and leaves its own print controller on
            // the document: here the button closes the preview with OK, and the document gets back
            // the controller that .NET gives it. The .NET preview has no ToolBar.
            foreach (var toolBar in printPreviewDialog.Controls.OfType<ToolBar>())
                toolBar.ButtonClick += (sender, e) => { if (e.Button == toolBar.Buttons[0]) printPreviewDialog.DialogResult = DialogResult.OK; };
            if (printPreviewDialog.ShowDialog() == DialogResult.OK)
            {
                pd.PrintController = new PrintControllerWithStatusDialog(new StandardPrintController());
                pd.Print();
            }
            printPreviewDialog.Dispose();
            pd.Dispose();
            img.Dispose();
        }
    }
}
