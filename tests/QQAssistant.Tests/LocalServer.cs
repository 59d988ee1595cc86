/*
 * Runs a throwaway HTTP server on a free loopback port and points the app's InterfaceServer
 * setting at it, so service code under test calls it instead of a real host. A background thread
 * handles one request at a time and passes each path and body to the reply callback. Dispose
 * closes the listener, which ends that thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RENSATRA.QQAssistant.Core.Service;

namespace RENSATRA.QQAssistant.Tests
{
    /// <summary>
    /// Answers each request on 127.0.0.1 with reply(path, body) and points InterfaceServer at
    /// itself.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalServer(Func<string, string, string> reply)
        {
            // Binding to port 0 lets the OS choose a free port; the probe is stopped so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            AppCfgService.SetAppConfigSetting("InterfaceServer", url);
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // After Dispose closes the listener, GetContext throws and the thread returns.
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(reply(context.Request.Url.AbsolutePath, body));
                    // A fixed Date header gives the time lookup a known instant to check.
                    context.Response.Headers.Set("Date", "Tue, 01 Jan 2002 08:00:00 GMT");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
