// Stand-in for Unity's web requests and scene manager (not the real engine). Requests are real HTTP
// calls, made when sent; when GAME_WEB_BASE is set, each keeps its path and query and goes to that
// base instead of its own host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>
    /// Only the PNG's size is read; Unity decodes the pixels and takes JPG as well.
    /// </summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>A texture of the size the PNG's header gives; null when no PNG came.</summary>
        public Texture2D texture => data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
            ? new Texture2D(BigEndian(16), BigEndian(20)) : null;

        int BigEndian(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url, method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public int timeout;
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var request = new UnityWebRequest(url, "POST")
            {
                uploadHandler = new UploadHandlerRaw(form.data),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", WWWForm.ContentType);
            return request;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public AsyncOperation Send() => SendWebRequest();

        /// <summary>
        /// Blocks until the answer comes, so the operation is done on return; Unity's returns at
        /// once and finishes later.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            (responseCode, byte[] body) = Fetch(url, method, uploadHandler?.data, headers, timeout);
            isNetworkError = responseCode == 0;
            isHttpError = responseCode >= 400;
            if (downloadHandler != null) downloadHandler.data = body;
            return new AsyncOperation { isDone = true };
        }

        public void Dispose() { }

        internal static string Route(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("GAME_WEB_BASE");
            return string.IsNullOrEmpty(baseUrl) ? url : baseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        /// <summary>No answer gives code 0 and an empty body.</summary>
        internal static (long, byte[]) Fetch(string url, string method, byte[] body, Dictionary<string, string> headers, int timeout)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), Route(url));
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    if (headers.TryGetValue("Content-Type", out string type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in headers.Where(h => h.Key != "Content-Type")) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // A timeout of 0 waits 30 seconds here; in Unity 0 means no timeout.
                using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                using HttpResponseMessage response = client.Send(message, cancel.Token);
                return ((long)response.StatusCode, response.Content.ReadAsByteArrayAsync().Result);
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException)
            {
                Debug.Log("No answer from " + url + ": " + e.Message);
                return (0, new byte[0]);
            }
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal const string ContentType = "application/x-www-form-urlencoded";
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    /// <summary>Posts the form when made; done at once.</summary>
    public class WWW : IDisposable
    {
        readonly byte[] body;
        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(body);

        public WWW(string url, WWWForm form)
        {
            (_, body) = Networking.UnityWebRequest.Fetch(url, "POST", form.data,
                new Dictionary<string, string> { ["Content-Type"] = WWWForm.ContentType }, 0);
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The start registers how each scene is built, in place of Unity's scene files.</summary>
        public static void RegisterBuilder(string sceneName, Action build) => Engine.builders[sceneName] = build;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
