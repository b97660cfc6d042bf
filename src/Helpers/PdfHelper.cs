/*
 * Turns an SVG string into a base64 PDF. It writes the SVG to a fixed file and has
 * Select.HtmlToPdf render that file onto A4 landscape pages with a 1024-pixel-wide web page. It
 * then saves the PDF to a second fixed file and returns that file's bytes as base64. Any exception
 * shows its stack trace in a message box and yields an empty string.
 */
using SelectPdf;
using System;
using System.IO;
using System.Threading;

namespace FontProject.Helpers
{
    public class PdfHelper
    {
        /// <summary>
        /// Both paths are fixed, so each call overwrites the files from the previous export.
        /// </summary>
        static string svgPath = "C:\\LandaRa\\SvgDocument.svg";
        static string pdfPath = "C:\\LandaRa\\Document.pdf";

        public static string GetPdfString(string svgString)
        {
            try
            {
                
                // The folder is created on first use, because File.Open would throw if it were
                // missing.
                if (!System.IO.Directory.Exists("C:\\LandaRa")) System.IO.Directory.CreateDirectory("C:\\LandaRa");
                var fileStream = System.IO.File.Open(svgPath, System.IO.FileMode.Create);
                StreamWriter writer = new StreamWriter(fileStream);
                writer.Write(svgString);
                writer.Close();
                fileStream.Close();

                HtmlToPdf converter = new HtmlToPdf();

                // set converter options
                converter.Options.PdfPageSize = PdfPageSize.A4;
                converter.Options.PdfPageOrientation = PdfPageOrientation.Landscape;
                converter.Options.WebPageWidth = 1024;
                converter.Options.WebPageHeight = 0;

                // create a new pdf document converting an url
                PdfDocument doc = converter.ConvertUrl(svgPath);

                // save pdf document
                doc.Save(pdfPath);
                Thread.Sleep(2000);
                byte[] pdfBytes = System.IO.File.ReadAllBytes(pdfPath);
                string pdfString = Convert.ToBase64String(pdfBytes);
                return pdfString;
            }catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.StackTrace);
                // Callers must treat an empty string as a failed export.
                return string.Empty;
            }
        }
    }
}
