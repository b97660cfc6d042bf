/*
 * Stands in for CefSharp, which no registry here serves: the types the project calls, in
 * CefSharp's names. Cef keeps the switches that each ChromiumWebBrowser hands on to Debian's
 * chromium, and Shutdown ends the browsers still running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public class CefSettings
    {
        /// <summary>Each entry becomes the chromium switch --name=value.</summary>
        public Dictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class Cef
    {
        internal static CefSettings Settings = new CefSettings();
        internal static readonly List<IDisposable> Browsers = new List<IDisposable>();

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        public static void Shutdown()
        {
            IDisposable[] browsers;
            lock (Browsers)
                browsers = Browsers.ToArray();
            foreach (var browser in browsers)
                browser.Dispose();
        }
    }

    public interface IWebBrowser
    {
        /// <summary>Queues the script behind the earlier calls and returns at once.</summary>
        void ExecuteScriptAsync(string script);

        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Objects that the page binds by name with CefSharp.BindObjectAsync(name); each public method
    /// is then window[name].camelCaseName(...), returning a Promise.
    /// </summary>
    public class JavascriptObjectRepository
    {
        internal readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            lock (Objects)
                Objects[name] = objectToBind;
        }
    }
}
