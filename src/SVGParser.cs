/*
 * Embeds fonts in an SVG string by inserting a CDATA style block. The block holds one @font-face
 * rule, carrying the Base64 font data, for each font whose name appears anywhere in the document.
 */
using FontProject.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FontProject
{
    public class SVGParser
    {
        public static string AppendFonts(List<FontEntity> fontEntities, string stringDocument)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<style>");
            sb.Append("<![CDATA[");
            foreach (FontEntity font in fontEntities)
            {
                // This is a plain substring search, so a name found in text or inside another name
                // also counts. For example, "Ab" matches a document that uses "Abc".
                int index = stringDocument.IndexOf(font.FontName);
                if (index != -1)
                {
                    sb.Append("@font-face {");
                    sb.Append(string.Format("font-family: \"{0}\";", font.FontName));
                    sb.Append(string.Format("src:url(\"data:font/opentype;base64,{0}\");", font.DescryptedFont));
                    sb.Append("}");
                }
            }
            sb.Append("]]>");
            sb.Append("</style>");

            // With no <defs>, the style goes first in the <svg> element.
            int pos = stringDocument.IndexOf("<defs>");
            // Without "<defs>", the document must contain "<svg", or the start index is -1 and
            // IndexOf throws. For example, in "<svg w='1'><g/>" the first ">" is at index 10, so
            // the block is inserted at 11.
            pos = pos == -1 ? stringDocument.IndexOf('>', stringDocument.IndexOf("<svg")) + 1 : pos + "<defs>".Length;
            stringDocument = stringDocument.Insert(pos, sb.ToString());

            return stringDocument;
        }
    }
}
