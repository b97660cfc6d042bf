/*
 * Exports the browser canvas as a PNG, JPG, SVG or PDF file. Export picks a path by format: SVG
 * and PDF run the page's rasterizeSVG() script, and anything else runs rasterize3x(). The
 * continuations run on the caller's synchronization context and hand the script result to a
 * Download method. Each Download method shows its save dialog on a new STA thread and blocks the
 * calling thread with Join until the user finishes. PNG and JPG results are read as PNG data URLs.
 * SVG and PDF results are SVG text that gets embedded fonts and replaced images before saving.
 */
using CefSharp;
using FontProject.Entity;
using IndiaFont.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class ExportHelper
    {
        /// <summary>
        /// The format is compared case-sensitively, so "pdf" or any unknown value takes the PNG
        /// path.
        /// </summary>
        public static void Export(IWebBrowser browser, List<FontEntity> fontEntities, string format, bool isNewAfterSave = false)
        {
            if (format == "SVG" || format == "PDF")
                RunSvgDownloadTask(browser, fontEntities, isPdfSave: format == "PDF", isNewAfterSave: isNewAfterSave);
            else
                RunPngDownloadTask(browser, isNewAfterSave, isJpgSave: format == "JPG");
        }

       
        private static void RunPngDownloadTask(IWebBrowser browser, bool isNewAfterSave = false, bool isJpgSave = false)
        {
            // FromCurrentSynchronizationContext needs a synchronization context on the calling
            // thread, such as the UI thread. Without one it throws InvalidOperationException
            // before the continuation is scheduled.
            Task<JavascriptResponse> task = browser.EvaluateScriptAsync("rasterize3x()");
            task.ContinueWith(t =>
            {
                // For a faulted task, || short-circuits, so t.Result is not read here. The error
                // shows once, and the save is then skipped.
                if (t.IsFaulted || !t.Result.Success)
                    System.Windows.Forms.MessageBox.Show("Error while exporting.");
                if (!t.IsFaulted)
                {
                    JavascriptResponse response = t.Result;
                    if (response.Success && isJpgSave)
                        DownloadJpgFile(response.Result.ToString());
                    else if (response.Success)
                        DownloadPngFile(response.Result.ToString());
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void RunSvgDownloadTask(IWebBrowser browser, List<FontEntity> fontEntities, bool isPdfSave = false, bool isNewAfterSave = false)
        {
            Task<JavascriptResponse> task = browser.EvaluateScriptAsync("rasterizeSVG()");
            task.ContinueWith(t =>
            {
                if (t.IsFaulted || !t.Result.Success)
                    System.Windows.Forms.MessageBox.Show("Error while exporting.");
                if (!t.IsFaulted)
                {
                    JavascriptResponse response = t.Result;
                    // The continuation captures fontEntities, so the list is read when the script
                    // finishes, not when Export was called.
                    if (response.Success)
                        DownloadSvgPdfFile(response.Result.ToString(), fontEntities, isPdfSave: isPdfSave);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }


        public static void DownloadJpgFile(string result)
        {
            // SaveFileDialog needs a single-threaded apartment, hence the new STA thread. Join
            // makes the caller wait until the dialog closes and the file is written.
            Thread thread = new Thread(() =>
            {
                try
                {
                    SaveFileDialog sfd = new SaveFileDialog();

                    sfd.InitialDirectory = "C:\\";
                    sfd.Title = "Save Jpg File";
                    sfd.CheckPathExists = true;
                    sfd.DefaultExt = "jpg";
                    sfd.Filter = "Jpg Files (*.jpg)|*.jpg";
                    sfd.FilterIndex = 2;
                    sfd.RestoreDirectory = true;

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // Even for JPG the script result is a PNG data URL, so that prefix is
                        // stripped before decoding. Any other prefix makes FromBase64String throw,
                        // and its message is shown.
                        result = result.Replace("data:image/png;base64,", "");
                        byte[] imageByte = Convert.FromBase64String(result);

                        using (MemoryStream ms = new MemoryStream(imageByte))
                        using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                        using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(image.Width, image.Height))
                        {
                            // Copying the source resolution keeps the JPG's DPI the same as the
                            // PNG's.
                            bm.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bm))
                            {
                                // JPEG has no alpha channel, so the bitmap is filled white before
                                // the PNG is drawn on top. Transparent areas therefore come out
                                // white.
                                g.Clear(System.Drawing.Color.White);
                                g.DrawImageUnscaled(image, 0, 0);
                            }

                            MemoryStream msJpg = new MemoryStream();
                            // The image is encoded to memory first and then written with
                            // FileMode.Create, which overwrites an existing file of the same name.
                            bm.Save(msJpg, System.Drawing.Imaging.ImageFormat.Jpeg);
                            byte[] imageByteNew = msJpg.ToArray();

                            using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                            {
                                fs.Write(imageByteNew, 0, imageByteNew.Length);
                                fs.Flush();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from decoding, image loading or file writing are shown as their
                    // message and not rethrown, so callers never see them.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public static void DownloadPngFile(string result)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    SaveFileDialog sfd = new SaveFileDialog();

                    sfd.InitialDirectory = "C:\\";
                    sfd.Title = "Save Png File";
                    sfd.CheckPathExists = true;
                    sfd.DefaultExt = "png";
                    sfd.Filter = "Png Files (*.png)|*.png";
                    sfd.FilterIndex = 2;
                    sfd.RestoreDirectory = true;

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // The PNG bytes are written unchanged once the data URL prefix is removed.
                        result = result.Replace("data:image/png;base64,", "");
                        byte[] imageByte = Convert.FromBase64String(result);

                        using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                        {
                            fs.Write(imageByte, 0, imageByte.Length);
                            fs.Flush();
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public static void DownloadSvgPdfFile(String result, List<FontEntity> fontEntities, bool isPdfSave = false)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    // The wait cursor covers font embedding, image replacement and PDF conversion.
                    // Both branches clear it before the dialog opens.
                    System.Windows.Forms.Application.UseWaitCursor = true;

                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.InitialDirectory = "C:\\";
                    sfd.CheckPathExists = true;
                    sfd.FilterIndex = 2;
                    sfd.RestoreDirectory = true;

                    // Fonts are embedded before images are replaced. Both happen before the user
                    // picks a file, so the work is done even if the dialog is cancelled.
                    result = ImageReplaceHelper.GetImageReplaced(SVGParser.AppendFonts(fontEntities, result));

                    if (isPdfSave)
                    {
                        sfd.Title = "Save Pdf File";
                        sfd.DefaultExt = "pdf";
                        sfd.Filter = "Pdf Files (*.pdf)|*.pdf";

                        var stringPdfDocument = PdfHelper.GetPdfString(result);

                        System.Windows.Forms.Application.UseWaitCursor = false;
                        // A null or empty PDF string shows an error and opens no dialog. Otherwise
                        // the string is decoded as Base64 PDF bytes.
                        if (string.IsNullOrEmpty(stringPdfDocument))
                            System.Windows.Forms.MessageBox.Show("Error while pdf exporting.");
                        else
                        {
                            if (sfd.ShowDialog() == DialogResult.OK)
                            {
                                byte[] imageByte = Convert.FromBase64String(stringPdfDocument);
                                using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                                {
                                    fs.Write(imageByte, 0, imageByte.Length);
                                    fs.Flush();
                                }
                            }
                        }
                    }
                    else
                    {

                        sfd.Title = "Save Svg File";
                        sfd.DefaultExt = "svg";
                        sfd.Filter = "Svg Files (*.svg)|*.svg";

                        System.Windows.Forms.Application.UseWaitCursor = false;
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            // OpenFile opens the chosen file for writing, and StreamWriter writes
                            // the SVG text as UTF-8 by default.
                            var outputStream = sfd.OpenFile();
                            StreamWriter writer = new StreamWriter(outputStream);
                            writer.Write(result);
                            writer.Close();
                            outputStream.Close();
                        }

                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }
    }
}
