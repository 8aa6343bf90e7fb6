/*
 * Runs General.GetUpdate and CWebDownloadOwn from the Updater against an HttpListener on a
 * loopback port picked per test. Serve answers each request on a pool thread through a test lambda
 * that records the path and headers it saw. After each awaited call ends, the tests compare those
 * records and the returned data: the parsed update list, null on failure, the Basic Authorization
 * built from StringHelperClass.DownloadAccounPair, and the timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using StringHelper;
using Updater;
using Xunit;

namespace Tests
{
    // The Updater's window is WPF and does not run here; these drive the classes it uses for the
    // update list and the download against a local HttpListener.
    public class UpdaterTests
    {
        private static string FreeUrl()
        {
            // Port 0 lets the system pick an unused port. The probe is stopped so the listener can
            // bind that port, and a probed URL that no listener takes refuses connections.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        private static HttpListener Serve(string url, Action<HttpListenerContext> handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                // Stopping the listener when the using block ends makes GetContext throw and
                // IsListening turn false, which ends this loop. Handler exceptions are swallowed
                // too, so failures show only through the assertions made afterwards.
                while (listener.IsListening)
                {
                    try { handle(listener.GetContext()); } catch (Exception) { }
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            // Closing the response sends it; the timeout test relies on a handler that never does
            // this.
            context.Response.Close();
        }

        [Fact]
        public async Task GetUpdateReturnsTheServedList()
        {
            string url = FreeUrl(), path = null;
            const string json = "[{\"id\":1,\"version\":\"1.0.0.0\",\"release_date\":\"2026-01-01\",\"note\":\"first\"},"
                + "{\"id\":2,\"version\":\"1.1.0.0\",\"release_date\":\"2026-02-01\",\"note\":\"second\"}]";
            using (Serve(url, c => { path = c.Request.Url.AbsolutePath; Answer(c, 200, json); }))
            {
                List<UpdateModel> updates = await new General { API_V1 = url }.GetUpdate();

                Assert.Equal("/get-updates", path);
                Assert.Equal(2, updates.Count);
                Assert.Equal(2, updates[1].id);
                Assert.Equal("1.1.0.0", updates[1].version);
                Assert.Equal("2026-02-01", updates[1].release_date);
                Assert.Equal("second", updates[1].note);
            }
        }

        [Fact]
        public async Task GetUpdateReturnsNullOnAnErrorStatusOrNoServer()
        {
            string url = FreeUrl();
            using (Serve(url, c => Answer(c, 500, "[]")))
            {
                Assert.Null(await new General { API_V1 = url }.GetUpdate());
            }
            // The second call goes to a port nobody listens on, so a connection failure must also
            // come back as null rather than an exception.
            Assert.Null(await new General { API_V1 = FreeUrl() }.GetUpdate());
        }

        [Fact]
        public async Task DownloadSendsTheAccountPairAndWritesTheFile()
        {
            string auth = null, path = null;
            // API_DOWN is static and shared by the whole test run. It ends with a slash, so
            // appending "/updates/..." gives the path //updates/update_1.1.0.0.zip, which is why
            // the path check below uses EndsWith.
            StringHelperClass.API_DOWN = FreeUrl();
            string target = Path.Combine(Path.GetTempPath(), "update_" + Guid.NewGuid().ToString("N") + ".zip");
            using (Serve(StringHelperClass.API_DOWN, c => { auth = c.Request.Headers["Authorization"]; path = c.Request.Url.AbsolutePath; Answer(c, 200, "zip bytes"); }))
            {
                // Built as MainWindow.DownloadFileAsync builds it.
                var client = new CWebDownloadOwn();
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(StringHelperClass.DownloadAccounPair)));
                await client.DownloadFileTaskAsync(new Uri(StringHelperClass.API_DOWN + "/updates/update_1.1.0.0.zip"), target);
            }

            Assert.Equal("zip bytes", File.ReadAllText(target));
            Assert.EndsWith("/updates/update_1.1.0.0.zip", path);
            // Strips the "Basic " prefix and decodes the Base64 back to ASCII, so the server must
            // have seen exactly the account pair.
            Assert.Equal(StringHelperClass.DownloadAccounPair, Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring("Basic ".Length))));
            File.Delete(target);
        }

        [Fact]
        public async Task TimeoutEndsARequestThatIsNeverAnswered()
        {
            string url = FreeUrl();
            // The handler never answers or closes the response, so the request can end only
            // through the client's own limit.
            using (Serve(url, c => { }))
            {
                // 500 is the request limit in milliseconds here; the test expects a WebException
                // with Timeout status well inside ten seconds.
                var client = new CWebDownloadOwn(500);
                var clock = System.Diagnostics.Stopwatch.StartNew();
                var error = await Assert.ThrowsAsync<WebException>(() => client.DownloadFileTaskAsync(new Uri(url), Path.GetTempFileName()));
                Assert.Equal(WebExceptionStatus.Timeout, error.Status);
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the 500 ms timeout did not end the request");
            }
        }
    }
}
