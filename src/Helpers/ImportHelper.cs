/*
 * Shows an open-file dialog for an image or an SVG and returns the chosen path, or an empty string
 * if the user cancels. Each dialog runs on a new STA thread, as file dialogs require. The caller
 * blocks on Join, so fileName, captured by the lambda, is read only after the thread has finished
 * setting it.
 */
using FontProject.Entity;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class ImportHelper
    {
        public static string ImportImage()
        {
            string fileName = string.Empty;

            Thread thread = new Thread(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();

                ofd.InitialDirectory = "C:\\";
                ofd.Title = "Open Image File";
                ofd.CheckPathExists = true;
                ofd.DefaultExt = "pdf";
                ofd.Filter = "Image File|*.jpg;*.jpeg;*.png;";
                ofd.FilterIndex = 2;
                ofd.RestoreDirectory = true;

                DialogResult dr = ofd.ShowDialog();
                if (dr == DialogResult.OK)
                    fileName = ofd.FileName;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // An empty string means the dialog was cancelled, so callers must check it before
            // opening the file.
            return fileName;
        }

        public static string ImportSvg()
        {
            string fileName = string.Empty;

            Thread thread = new Thread(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();

                ofd.InitialDirectory = "C:\\";
                ofd.Title = "Open SVG File";
                ofd.CheckPathExists = true;
                ofd.DefaultExt = "pdf";
                // Offers both plain .svg files and compressed .svgz files.
                ofd.Filter = "SVG File|*.svg;*.svgz;;";
                ofd.FilterIndex = 2;
                ofd.RestoreDirectory = true;

                DialogResult dr = ofd.ShowDialog();
                if (dr == DialogResult.OK)
                    fileName = ofd.FileName;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // As with ImportImage, an empty result means the user cancelled.
            return fileName;
        }
    }
}
