/*
 * Stands in for SelectPdf's HtmlToPdf, which no registry here serves. PdfDocument.Save hands the
 * page to Debian's chromium, which prints it into a real PDF (--print-to-pdf); a CSS @page rule
 * sets the page size and orientation, and the page is shown WebPageWidth pixels wide.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SelectPdf
{
    public enum PdfPageSize
    {
        A4
    }

    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    public class HtmlToPdfOptions
    {
        public PdfPageSize PdfPageSize { get; set; }
        public PdfPageOrientation PdfPageOrientation { get; set; }
        public int WebPageWidth { get; set; } = 1024;
        /// <summary>0 lets the page be as high as its content.</summary>
        public int WebPageHeight { get; set; }
    }

    public class HtmlToPdf
    {
        public HtmlToPdfOptions Options { get; } = new HtmlToPdfOptions();

        /// <summary>Takes a URL or a local file's path, whose name may hold backslashes on Linux.</summary>
        public PdfDocument ConvertUrl(string url)
        {
            if (File.Exists(url))
                url = "file://" + string.Join("/", Path.GetFullPath(url).Split('/').Select(Uri.EscapeDataString));
            return new PdfDocument(url, Options);
        }
    }

    public class PdfDocument
    {
        private readonly string url;
        private readonly HtmlToPdfOptions options;

        internal PdfDocument(string url, HtmlToPdfOptions options)
        {
            this.url = url;
            this.options = options;
        }

        public void Save(string filePath)
        {
            var folder = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var page = Path.Combine(folder, "page.html");
            File.WriteAllText(page, string.Format(
                "<style>@page {{ size: {0} {1}; margin: 0 }} body {{ margin: 0 }}</style><img src=\"{2}\" style=\"display: block; width: {3}px\">",
                options.PdfPageSize, options.PdfPageOrientation.ToString().ToLowerInvariant(), url, options.WebPageWidth));
            var startInfo = new ProcessStartInfo("chromium", string.Format(
                "--headless --no-sandbox --disable-gpu --disable-background-networking --disable-component-update --disable-sync --no-first-run --allow-file-access-from-files --user-data-dir=\"{0}\" --no-pdf-header-footer --print-to-pdf=\"{1}\" \"{2}\"",
                Path.Combine(folder, "profile"), Path.GetFullPath(filePath), new Uri(page).AbsoluteUri));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            using (var process = Process.Start(startInfo))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
            }
            Directory.Delete(folder, true);
        }
    }
}
