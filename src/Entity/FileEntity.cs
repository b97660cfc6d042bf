/*
 * A design file: its path, its content and how the dialog that chose it was closed.
 */
using System.Windows.Forms;

namespace FontProject.Entity
{
    public class FileEntity
    {
        public string Path { get; set; }
        public string FileContent { get; set; }
        public DialogResult DialogResult { get; set; }
    }
}
