using System;
using System.IO;
using System.Net.Http;

namespace QuameNix.LibCurl
{
    /// <summary>
    /// Plain HTTP GET and file download. Timeouts are in seconds. Failures are returned as false,
    /// never thrown.
    /// </summary>
    public class LibCurlService
    {
        private static readonly Lazy<LibCurlService> _instance = new Lazy<LibCurlService>(() => new LibCurlService());
        public static LibCurlService Instance => _instance.Value;

        private readonly HttpClient _client = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>
        /// The body of a successful response, or "" on any failure.
        /// </summary>
        public bool HttpGet(string url, int timeoutSeconds, out string result)
        {
            result = "";
            try
            {
                using var response = Send(url, timeoutSeconds, out var cancel);
                using (cancel)
                {
                    result = response.Content.ReadAsStringAsync(cancel.Token).GetAwaiter().GetResult();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the body of a successful response to path; on failure no file is left there.
        /// </summary>
        public bool HttpDownFile(string url, int timeoutSeconds, string path)
        {
            FileStream file = null;
            try
            {
                using var response = Send(url, timeoutSeconds, out var cancel);
                using (cancel)
                using (file = new FileStream(path, FileMode.Create))
                {
                    response.Content.CopyToAsync(file, cancel.Token).GetAwaiter().GetResult();
                }
                return true;
            }
            catch (Exception)
            {
                if (file != null)
                {
                    File.Delete(path);
                }
                return false;
            }
        }

        private HttpResponseMessage Send(string url, int timeoutSeconds, out System.Threading.CancellationTokenSource cancel)
        {
            cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
            HttpResponseMessage response = _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response;
        }
    }
}
