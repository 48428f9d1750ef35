/*
 * Runs a local HTTP listener for tests. The constructor finds a free loopback port, listens on it,
 * and starts a background loop that handles one request at a time. For each request the loop
 * records the method with the raw URL, the Authorization header and the body, then replies with
 * the status and JSON body that Answer returns. Tests set Answer before sending and read the
 * recorded properties afterwards. Dispose closes the listener, which ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Hypermedia.Sample.Tests
{
    /// <summary>
    /// A web server on this machine that answers each request with Answer and keeps the last
    /// request for the test to read.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }
        /// <summary>
        /// The default reply is status 200 with an empty JSON object.
        /// </summary>
        public Func<HttpListenerRequest, (int status, string body)> Answer { get; set; } = request => (200, "{}");
        public string LastRequest { get; private set; }
        public string LastBody { get; private set; }
        public string LastAuthorization { get; private set; }

        public TestServer()
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is released
            // again so that HttpListener can claim it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync fails once Dispose has closed the listener, and returning
                    // here ends the loop.
                    return;
                }
                LastRequest = context.Request.HttpMethod + " " + context.Request.RawUrl;
                LastAuthorization = context.Request.Headers["Authorization"];
                // The body stream is read to its end before Answer runs, so Answer should use
                // LastBody rather than reading the request stream.
                LastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                var (status, body) = Answer(context.Request);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it, and the next iteration waits for another request.
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
