/*
 * Talks to the web service whose base address comes from the WebUrl app setting. Every method
 * builds a new HttpClient and sends either a POST with its argument as JSON or a GET with a Guid
 * in the query string. It then blocks on .Result until the reply arrives, so a call made on the UI
 * thread freezes it for that time, and a network failure surfaces as an AggregateException. A
 * non-success status never throws; each method instead returns its own fallback: an empty object,
 * false, an empty string, or true for IsBlock.
 */
using FontProject.Entity;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;

namespace FontProject.Helpers
{
    public class WebApiManager
    {
        /// <summary>
        /// Read once, when the class is first used. If the WebUrl setting is missing, new Uri
        /// throws in SetHttpClient.
        /// </summary>
        private static string baseUrl = ConfigurationManager.AppSettings["WebUrl"];
        public static string buyNowUrl = ConfigurationManager.AppSettings["WebBuyNowUrl"];
        static string authUrl = "/u/Validate";
        static string fontUrl = "/u/ParseFonts";
        static string regUrl = "/u/Register";
        /// <summary>
        /// These routes end in id= or registrationID=, and the Guid's default form (32 hex digits
        /// in hyphenated groups of 8-4-4-4-12) is appended directly.
        /// </summary>
        static string isBlockUrl = "/u/IsBlock?id=";
        static string getFontListUrl = "/u/GetFontList";
        static string downloadFontUrl = "/u/GetFont?id=";
        static string reAuthUrl = "/u/ReValidate";
        static string packageNameUrl = "/u/GetPackageName?registrationID=";

        public static WebFontResult GetUserFonts<T>(T t)
        {
            HttpClient client = SetHttpClient();
            var response = client.PostAsJsonAsync(fontUrl, t).Result;
            WebFontResult webFontResult = new WebFontResult();
            if (response.IsSuccessStatusCode)
                webFontResult = JsonConvert.DeserializeObject<WebFontResult>(response.Content.ReadAsStringAsync().Result);
            return webFontResult;
        }

        public static bool Validate<T>(T t)
        {
            HttpClient client = SetHttpClient();
            var response = client.PostAsJsonAsync(authUrl, t).Result;
            if (response.IsSuccessStatusCode)
                return Convert.ToBoolean(response.Content.ReadAsStringAsync().Result);
            else
                return false;
        }

        public static ReValidateResult ReValidate<T>(T t)
        {
            ReValidateResult fontResult = new ReValidateResult();

            HttpClient client = SetHttpClient();
            var response = client.PostAsJsonAsync(reAuthUrl, t).Result;
            if (response.IsSuccessStatusCode)
                fontResult = JsonConvert.DeserializeObject<ReValidateResult>(response.Content.ReadAsStringAsync().Result);
            return fontResult;
        }

        public static FontResult Register<T>(T t)
        {
            HttpClient client = SetHttpClient();
            var response = client.PostAsJsonAsync(regUrl, t).Result;
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<FontResult>(response.Content.ReadAsStringAsync().Result);
            else
                return new FontResult();
        }

        public static bool IsBlock(Guid id)
        {
            HttpClient client = SetHttpClient();
            var response = client.GetAsync(isBlockUrl + id.ToString()).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = Convert.ToBoolean(response.Content.ReadAsStringAsync().Result);
                return result;
            }
            else
                return true;
        }

        public static string GetFontList<T>(T t)
        {
            HttpClient client = SetHttpClient();
            var response = client.PostAsJsonAsync(getFontListUrl, t).Result;
            string result = string.Empty;
            if (response.IsSuccessStatusCode)
                result = Convert.ToString(response.Content.ReadAsStringAsync().Result);
            return result;
        }

        public static string DownloadFont(Guid id)
        {
            HttpClient client = SetHttpClient();
            var response = client.GetAsync(downloadFontUrl + id.ToString()).Result;
            if (response.IsSuccessStatusCode)
                return Convert.ToString(response.Content.ReadAsStringAsync().Result);
            else
                return string.Empty;
        }

        /// <summary>
        /// Each call gets its own client with this base address and a JSON Accept header; the route
        /// strings above are relative to baseUrl.
        /// </summary>
        private static HttpClient SetHttpClient()
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(baseUrl);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        public static string GetPackageName(Guid id)
        {
            HttpClient client = SetHttpClient();
            var response = client.GetAsync(packageNameUrl + id.ToString()).Result;
            if (response.IsSuccessStatusCode)
                return Convert.ToString(response.Content.ReadAsStringAsync().Result);
            else
                return string.Empty;
        }
    }
}
