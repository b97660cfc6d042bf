/*
 * Stands in for CefSharp.WinForms' ChromiumWebBrowser, whose Chromium build is Windows-only. It
 * starts Debian's chromium (headless when there is no DISPLAY, else a window of its own over the
 * control's place in the main window) and drives the page through the DevTools protocol over a
 * WebSocket: Runtime.evaluate runs the scripts, one after another in the order they were asked
 * for, and Runtime.addBinding carries the page's calls to the registered objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    /// <summary>
    /// The constructor runs Start on a pool thread, and every script waits for it, so scripts asked
    /// for early run only after the first page load event. Send numbers each DevTools request,
    /// keeps its completion source in replies and chains the socket writes under sendLock. Receive
    /// completes those requests by id, sets loaded, and hands binding calls to CallBoundObject,
    /// whose result returns through CefSharp.done to settle the page's promise. When the socket
    /// closes, every pending request fails.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        /// <summary>Runs in the page before its own scripts: CefSharp.BindObjectAsync and the promises of bound calls.</summary>
        private const string BindingScript = @"window.CefSharp = {
  calls: {}, last: 0,
  BindObjectAsync: function () {
    return Promise.all([].map.call(arguments, function (name) {
      return CefSharp.call(name, '', []).then(function (methods) {
        var bound = window[name] = {};
        methods.forEach(function (method) {
          bound[method] = function () { return CefSharp.call(name, method, [].slice.call(arguments)); };
        });
      });
    }));
  },
  call: function (name, method, args) {
    var id = ++CefSharp.last;
    return new Promise(function (resolve, reject) {
      CefSharp.calls[id] = [resolve, reject];
      cefSharpBinding(JSON.stringify({ id: id, name: name, method: method, args: args }));
    });
  },
  done: function (id, success, value) {
    var call = CefSharp.calls[id];
    delete CefSharp.calls[id];
    success ? call[0](value) : call[1](new Error(value));
  }
};";

        private readonly string profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid());
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<JObject>> replies = new ConcurrentDictionary<int, TaskCompletionSource<JObject>>();
        private readonly TaskCompletionSource<bool> loaded = new TaskCompletionSource<bool>();
        private readonly TaskCompletionSource<Rectangle> shown = new TaskCompletionSource<Rectangle>();
        private readonly object sendLock = new object();
        private Process process;
        private readonly Task started;
        private Task sending = Task.FromResult(true);
        private Task<JavascriptResponse> scripts = Task.FromResult<JavascriptResponse>(null);
        private int lastId;
        private volatile bool navigating;

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public ChromiumWebBrowser(string address)
        {
            started = Task.Run(() => Start(address));
            lock (Cef.Browsers)
                Cef.Browsers.Add(this);
        }

        private async Task Start(string address)
        {
            var switches = Cef.Settings.CefCommandLineArgs.Select(a => string.Format(" --{0}={1}", a.Key, a.Value));
            var window = "--headless about:blank";
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                // The window lies over the control's place in the main window.
                var bounds = await shown.Task;
                window = string.Format("--app=data:, --window-position={0},{1} --window-size={2},{3}", bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
            var startInfo = new ProcessStartInfo("chromium", string.Format(
                "--remote-debugging-port=0 --user-data-dir=\"{0}\" --no-sandbox --disable-gpu --disable-background-networking --disable-component-update --disable-sync --no-first-run{1} {2}",
                profile, string.Concat(switches), window));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            process = Process.Start(startInfo);
            process.BeginErrorReadLine();

            // chromium writes the port it chose into the profile folder.
            var portFile = Path.Combine(profile, "DevToolsActivePort");
            for (int i = 0; i < 600 && !File.Exists(portFile); i++)
                await Task.Delay(100);
            await Task.Delay(100);
            var port = File.ReadAllLines(portFile)[0];
            var targets = JArray.Parse(new WebClient().DownloadString("http://127.0.0.1:" + port + "/json/list"));
            var page = targets.First(t => (string)t["type"] == "page");
            await socket.ConnectAsync(new Uri((string)page["webSocketDebuggerUrl"]), CancellationToken.None);
            _ = Task.Run(Receive);

            await Send("Runtime.enable");
            await Send("Page.enable");
            await Send("Runtime.addBinding", new { name = "cefSharpBinding" });
            await Send("Page.addScriptToEvaluateOnNewDocument", new { source = BindingScript });
            navigating = true;
            await Send("Page.navigate", new { url = address });
            await loaded.Task;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The rectangle is taken only once, when the handle is created. Unlike CefSharp's
            // control, whose browser is a child window of it, the chromium window does not follow
            // later moves or resizes of the main window.
            shown.TrySetResult(RectangleToScreen(ClientRectangle));
        }

        private Task<JObject> Send(string method, object parameters = null)
        {
            var id = Interlocked.Increment(ref lastId);
            var reply = new TaskCompletionSource<JObject>();
            replies[id] = reply;
            var message = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { id, method, @params = parameters ?? new object() }));
            lock (sendLock)
                sending = sending.ContinueWith(t => socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
            return reply.Task;
        }

        private async Task Receive()
        {
            var buffer = new byte[1 << 16];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result;
                try
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                }
                catch (Exception)
                {
                    break;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                var json = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);

                TaskCompletionSource<JObject> reply;
                if (json["id"] != null && replies.TryRemove((int)json["id"], out reply))
                    reply.SetResult(json);
                else if ((string)json["method"] == "Page.loadEventFired" && navigating)
                    loaded.TrySetResult(true);
                else if ((string)json["method"] == "Runtime.bindingCalled")
                {
                    var call = JObject.Parse((string)json["params"]["payload"]);
                    _ = Task.Run(() => CallBoundObject(call));
                }
            }
            foreach (var reply in replies.Values)
                reply.TrySetException(new WebSocketException("chromium has closed the page"));
        }

        /// <summary>
        /// Runs on a pool thread, as CefSharp runs the methods of async-bound objects. The method
        /// name "" asks for the object's method names.
        /// </summary>
        private void CallBoundObject(JObject call)
        {
            bool success = true;
            object result;
            try
            {
                object target;
                lock (JavascriptObjectRepository.Objects)
                    target = JavascriptObjectRepository.Objects[(string)call["name"]];
                var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if ((string)call["method"] == "")
                    result = methods.Select(m => CamelCase(m.Name)).Distinct();
                else
                {
                    var method = methods.First(m => CamelCase(m.Name) == (string)call["method"]);
                    var args = (JArray)call["args"];
                    result = method.Invoke(target, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
                }
            }
            catch (Exception e)
            {
                success = false;
                result = (e.InnerException ?? e).Message;
            }
            Send("Runtime.evaluate", new { expression = string.Format("CefSharp.done({0}, {1}, {2})", call["id"], success ? "true" : "false", JsonConvert.SerializeObject(result)) });
        }

        private static string CamelCase(string name)
        {
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        public void ExecuteScriptAsync(string script)
        {
            EvaluateScriptAsync(script);
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            lock (sendLock)
                return scripts = scripts.ContinueWith(async previous =>
                {
                    await started;
                    var reply = await Send("Runtime.evaluate", new { expression = script, returnByValue = true });
                    var exception = reply["result"]?["exceptionDetails"];
                    if (reply["error"] != null || exception != null)
                        return new JavascriptResponse { Message = (string)(reply["error"]?["message"] ?? exception["exception"]?["description"] ?? exception["text"]) };
                    return new JavascriptResponse { Success = true, Result = reply["result"]["result"]["value"]?.ToObject<object>() };
                }).Unwrap();
        }

        /// <summary>Ends chromium and removes its profile.</summary>
        protected override void Dispose(bool disposing)
        {
            lock (Cef.Browsers)
                Cef.Browsers.Remove(this);
            if (process != null && !process.HasExited)
            {
                Task.WaitAny(new Task[] { Send("Browser.close") }, 2000);
                if (!process.WaitForExit(5000))
                    process.Kill();
            }
            socket.Dispose();
            try
            {
                Directory.Delete(profile, true);
            }
            catch (Exception)
            {
            }
            base.Dispose(disposing);
        }
    }
}
