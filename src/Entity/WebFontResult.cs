/*
 * The web service's answers: the user's font texts, and the replies to ReValidate and Register.
 */
using System.Collections.Generic;

namespace FontProject.Entity
{
    public class WebFontResult
    {
        public List<string> Fonts { get; set; } = new List<string>();
    }

    public class ReValidateResult
    {
    }

    public class FontResult
    {
    }
}
