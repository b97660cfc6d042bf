/*
 * Stands in for the product's licence and font web service, on the routes that WebApiManager
 * calls. Usage: WebService.exe URL FONT-FOLDER, with URL the WebUrl setting. The licence check
 * (Validate, ReValidate) always refuses. The fonts are the real font files of FONT-FOLDER, each
 * sent as "name|base64 font|DEFAULT" encrypted with the project's EncryptionDecryptionHelper.
 */
using FontProject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace WebService
{
    /// <summary>
    /// Answers one HTTP request at a time, forever, choosing the reply by URL path; string answers
    /// go out as raw text and all others as JSON. Register records a new registration ID with its
    /// machine key. IsBlock and GetPackageName accept only those recorded IDs, taken from the id or
    /// registrationID query value.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var package = Path.GetFileName(Path.GetFullPath(args[1]).TrimEnd('/'));
            var fonts = Directory.GetFiles(args[1]).Select(file => new
            {
                ID = Guid.NewGuid(),
                FontName = Path.GetFileNameWithoutExtension(file),
                Text = EncryptionDecryptionHelper.Encrypt(string.Format("{0}|{1}|DEFAULT", Path.GetFileNameWithoutExtension(file), Convert.ToBase64String(File.ReadAllBytes(file))))
            }).ToList();
            var registrations = new ConcurrentDictionary<Guid, string>();

            var listener = new HttpListener();
            listener.Prefixes.Add(args[0].TrimEnd('/') + "/");
            listener.Start();
            Console.WriteLine("Listening on {0}, serving {1} fonts", args[0], fonts.Count);
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                var body = new StreamReader(request.InputStream).ReadToEnd();
                Guid id;
                Guid.TryParse(request.QueryString["id"] ?? request.QueryString["registrationID"], out id);
                int status = 200;
                object answer;
                switch (request.Url.AbsolutePath)
                {
                    case "/u/Validate":
                        answer = false;
                        break;
                    case "/u/Register":
                        var registrationID = Guid.NewGuid();
                        registrations[registrationID] = (string)JObject.Parse(body)["MachineKey"];
                        answer = new { RegistrationID = registrationID };
                        break;
                    case "/u/IsBlock":
                        answer = !registrations.ContainsKey(id);
                        break;
                    case "/u/GetPackageName":
                        answer = registrations.ContainsKey(id) ? package : "";
                        break;
                    case "/u/ParseFonts":
                        answer = new { Fonts = fonts.Select(f => f.Text) };
                        break;
                    case "/u/GetFontList":
                        answer = fonts.Select(f => new { f.ID, f.FontName });
                        break;
                    case "/u/GetFont":
                        answer = fonts.Where(f => f.ID == id).Select(f => f.Text).FirstOrDefault() ?? "";
                        break;
                    default:
                        // ReValidate and any other route are refused.
                        status = 403;
                        answer = "";
                        break;
                }
                var text = answer is string ? (string)answer : JsonConvert.SerializeObject(answer);
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
