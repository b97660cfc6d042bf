/*
 * Makes an exported SVG stand alone: each image that refers to a local file gets that file's
 * bytes inline as a data: URI. data: URIs and files that cannot be read stay as they are.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace IndiaFont.Helpers
{
    public class ImageReplaceHelper
    {
        public static string GetImageReplaced(string svg)
        {
            return Regex.Replace(svg, "(href=\")([^\"]+)\"", m =>
            {
                var source = m.Groups[2].Value;
                try
                {
                    var path = source.StartsWith("file:") ? new Uri(source).LocalPath : source;
                    if (source.StartsWith("data:") || !File.Exists(path))
                        return m.Value;
                    var type = Path.GetExtension(path).ToLowerInvariant().Replace(".svg", ".svg+xml").Substring(1);
                    return string.Format("{0}data:image/{1};base64,{2}\"", m.Groups[1].Value, type, Convert.ToBase64String(File.ReadAllBytes(path)));
                }
                catch (Exception)
                {
                    return m.Value;
                }
            });
        }
    }
}
