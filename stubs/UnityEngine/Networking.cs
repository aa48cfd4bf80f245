// Stand-in for Unity's web requests (UnityEngine.Networking.UnityWebRequest and the obsolete
// UnityEngine.WWW), for running the project without Unity: http(s) URLs are handed on to System.Net
// on a background thread (Mono's System.Net honours http_proxy); file:// URLs and plain paths are
// read from the file system at once.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Decode(bytes);
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        bool started, networkError, httpError;
        volatile bool done;
        volatile float progress;
        volatile string errorText;

        UnityWebRequest(string url) { this.url = url; downloadHandler = new DownloadHandler(); }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => done;
        public float downloadProgress => done ? 1f : progress;
        public string error => errorText;
        [Obsolete("UnityWebRequest.isNetworkError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ConnectionError) instead.")]
        public bool isNetworkError => done && networkError;
        [Obsolete("UnityWebRequest.isHttpError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ProtocolError) instead.")]
        public bool isHttpError => done && httpError;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call is ignored here and only returns a new operation object; Unity throws
            // an InvalidOperationException when a request is sent twice.
            if (!started)
            {
                started = true;
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    new Thread(Download) { IsBackground = true, Name = "UnityWebRequest" }.Start();
                else
                    ReadFile();
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        void ReadFile()
        {
            try
            {
                var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                downloadHandler.bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) { Fail(true, "Cannot connect to destination host: " + e.Message); }
            done = true;
        }

        void Download()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                using (var response = (HttpWebResponse)request.GetResponse()) ReadBody(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                using (response)
                {
                    try { ReadBody(response); } catch (Exception) { }
                    Fail(false, $"HTTP/1.1 {(int)response.StatusCode} {response.StatusDescription}");
                }
            }
            catch (Exception e) { Fail(true, e.Message); }
            finally { done = true; }
        }

        void ReadBody(HttpWebResponse response)
        {
            long total = response.ContentLength, read = 0;
            var buffer = new byte[81920];
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    memory.Write(buffer, 0, n);
                    read += n;
                    if (total > 0) progress = Math.Min(1f, (float)read / total);
                }
                downloadHandler.bytes = memory.ToArray();
            }
        }

        void Fail(bool network, string message)
        {
            networkError = network;
            httpError = !network;
            errorText = message;
        }

        internal void WaitUntilDone() { while (!done) Thread.Sleep(1); }
        /// <summary>
        /// Does nothing here, so a running download thread carries on; Unity's Dispose frees the
        /// request's resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    // Usable as a yield instruction. Its text, bytes and error wait for the end of the request
    // (a local file is read at once; old Unity waited on http too).
    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }
        public override bool keepWaiting => !request.isDone;
        public bool isDone => request.isDone;
        public string error { get { request.WaitUntilDone(); return request.error; } }
#pragma warning disable 618
        public byte[] bytes { get { request.WaitUntilDone(); return request.isNetworkError ? new byte[0] : request.downloadHandler.data ?? new byte[0]; } }
        public string text { get { request.WaitUntilDone(); return request.isNetworkError ? "" : request.downloadHandler.text ?? ""; } }
#pragma warning restore 618
        public void Dispose() => request.Dispose();
    }
}
