using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuameNix.LibCurl;
using QuameNix.Scheduler;
using Xunit;

namespace WelmeVan.Tests
{
    public class QuameNixTests
    {
        /// <summary>
        /// A loopback server that answers /page with text, /file with bytes and anything else with 404.
        /// </summary>
        private static HttpListener StartServer(out string prefix)
        {
            // The prefix is a loopback address on a port from 20000 to 59999.
            int port = new Random().Next(20000, 60000);
            prefix = $"http://127.0.0.1:{port}/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once the listener is stopped or disposed; that ends the
                    // loop.
                    try { context = listener.GetContext(); } catch { return; }
                    string path = context.Request.Url.AbsolutePath;
                    byte[] body = path == "/page" ? Encoding.UTF8.GetBytes("hello page")
                        : path == "/file" ? new byte[] { 1, 2, 3, 4, 5 } : Array.Empty<byte>();
                    // An empty body means an unknown path, which gets 404 so that the client sees
                    // a failure.
                    context.Response.StatusCode = body.Length == 0 ? 404 : 200;
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public void HttpGetAndDownloadOverLoopback()
        {
            using HttpListener listener = StartServer(out string prefix);
            Assert.True(LibCurlService.Instance.HttpGet(prefix + "page", 10, out string page));
            Assert.Equal("hello page", page);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            Assert.True(LibCurlService.Instance.HttpDownFile(prefix + "file", 10, file));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(file));
            File.Delete(file);

            // A failing address gives false, an empty result and leaves no file behind.
            Assert.False(LibCurlService.Instance.HttpGet(prefix + "missing", 10, out string missing));
            // A failed get gives an empty string, not null.
            Assert.Equal("", missing);
            Assert.False(LibCurlService.Instance.HttpDownFile(prefix + "missing", 10, file));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void SchedulerRunsQueuedWorkOnItsOwnThreads()
        {
            // Two worker threads at below-normal priority.
            FxSchedulerBase scheduler = new FxSchedulerBase(2, ThreadPriority.BelowNormal);
            int count = 0;
            Task[] tasks = new Task[20];
            for (int i = 0; i < tasks.Length; i++)
            {
                tasks[i] = Task.Factory.StartNew(() =>
                {
                    // A failed assert faults its task. WaitAll then throws AggregateException and
                    // the test fails.
                    Assert.True(Thread.CurrentThread.IsBackground);
                    Assert.Equal(ThreadPriority.BelowNormal, Thread.CurrentThread.Priority);
                    Interlocked.Increment(ref count);
                }, CancellationToken.None, TaskCreationOptions.None, scheduler);
            }
            // WaitAll gives false if the tasks do not all finish within 10 seconds.
            Assert.True(Task.WaitAll(tasks, 10000));
            Assert.Equal(20, count);
        }

        [Fact]
        public void StartUpShortcutIsWrittenFoundAndRemoved()
        {
            // The Startup folder is "" here, so the shortcut lands in the working directory.
            string old = Directory.GetCurrentDirectory();
            string dir = Directory.CreateTempSubdirectory().FullName;
            // The working directory is process-wide, so the finally block must always restore it.
            Directory.SetCurrentDirectory(dir);
            try
            {
                string lnkName = "startup-test";
                Assert.False(QuameNix.Tool.Impl.IsStartUp(lnkName));
                Assert.True(QuameNix.Tool.Impl.SetStartUp(dir, "WelmeVan.exe", lnkName, true, "", "/auto", "desc"));
                Assert.True(QuameNix.Tool.Impl.IsStartUp(lnkName));
                byte[] link = File.ReadAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + $@"\{lnkName}.lnk");
                Assert.Equal(0x4C, BitConverter.ToInt32(link, 0));
                // The arguments and the folder are looked for as UTF-16 text in the raw bytes.
                string text = Encoding.Unicode.GetString(link);
                Assert.Contains("/auto", text, StringComparison.Ordinal);
                Assert.Contains(dir, text, StringComparison.Ordinal);

                Assert.True(QuameNix.Tool.Impl.SetStartUp(dir, "WelmeVan.exe", lnkName, false));
                Assert.False(QuameNix.Tool.Impl.IsStartUp(lnkName));
                // With no shortcut left, removing it again gives false.
                Assert.False(QuameNix.Tool.Impl.SetStartUp(dir, "WelmeVan.exe", lnkName, false));
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
                Directory.Delete(dir, true);
            }
        }
    }
}
