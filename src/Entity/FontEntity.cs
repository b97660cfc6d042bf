/*
 * A font the editor can use: its name and the font file as base64 text.
 */
namespace FontProject.Entity
{
    public class FontEntity
    {
        public string FontName { get; set; }
        public string DescryptedFont { get; set; }
    }
}
