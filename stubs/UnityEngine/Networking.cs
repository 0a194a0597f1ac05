// Stand-in for Unity's WWW, WWWForm and UnityWebRequest: requests run on one shared HttpClient, sent only to the host in UNITY_WEB_HOST.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    // Waits until its request is done; a file:// URL or plain path is read from disk.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<WebResult> request;
        Texture2D decoded;

        public WWW(string url)
        {
            request = WebResult.Send(url, null);
        }

        public override bool keepWaiting => !request.IsCompleted;
        public byte[] bytes => request.Result.Data;
        public string text => WebResult.Decode(bytes);
        public string error => request.Result.Error;

        // Null when the bytes are not a PNG or JPEG image.
        public Texture2D texture
        {
            get
            {
                if (decoded == null)
                {
                    var image = new Texture2D(2, 2);
                    decoded = image.LoadImage(bytes) ? image : null;
                }
                return decoded;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>
        /// Unity's Dispose aborts a running download; here Send has already finished the request
        /// inside the constructor, so nothing is left to stop.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        internal HttpContent Content()
        {
            return new FormUrlEncodedContent(fields);
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly HttpContent form;
        WebResult response;

        UnityWebRequest(string url, HttpContent form)
        {
            this.url = url;
            this.form = form;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        /// <summary>
        /// Until SendWebRequest has run, response is null and these three properties throw, where
        /// Unity reports null and false.
        /// </summary>
        public string error => response.Error;
        public bool isNetworkError => response.NetworkError;
        public bool isHttpError => response.Code >= 400;

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData.Content());
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            // Send hands back an already completed task and the continuation runs synchronously,
            // so isDone is true before this method returns, unlike Unity, where the request
            // completes in later frames.
            WebResult.Send(url, form).ContinueWith(task =>
            {
                response = task.Result;
                downloadHandler.data = response.Data;
                operation.isDone = true;
            }, TaskContinuationOptions.ExecuteSynchronously);
            return operation;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];

        public string text => WebResult.Decode(data);
    }

    // One request's outcome, with Unity's error texts.
    internal sealed class WebResult
    {
        static readonly HttpClient Client = new HttpClient();

        public byte[] Data = new byte[0];
        public long Code;
        public string Error;
        public bool NetworkError;

        public static Task<WebResult> Send(string url, HttpContent form)
        {
            if (url.StartsWith("file://") || !url.Contains("://"))
            {
                var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
                return Task.FromResult(File.Exists(path) ? new WebResult { Data = File.ReadAllBytes(path), Code = 200 } : Failed("Cannot connect to destination host"));
            }
            var host = Environment.GetEnvironmentVariable("UNITY_WEB_HOST");
            if (string.IsNullOrEmpty(host))
            {
                return Task.FromResult(Failed("Cannot resolve destination host"));
            }
            // The URL's scheme and host are dropped: only its path and query reach UNITY_WEB_HOST,
            // always over plain http.
            var target = "http://" + host + new Uri(url).PathAndQuery;
            // The reply is awaited here, so a request takes no game time and a run is repeatable.
            return Task.FromResult(Task.Run(() => Fetch(target, form)).Result);
        }

        static async Task<WebResult> Fetch(string url, HttpContent form)
        {
            try
            {
                using (var reply = form == null ? await Client.GetAsync(url) : await Client.PostAsync(url, form))
                {
                    int code = (int)reply.StatusCode;
                    return new WebResult
                    {
                        Data = await reply.Content.ReadAsByteArrayAsync(),
                        Code = code,
                        Error = code >= 400 ? "HTTP/1.1 " + code + " " + reply.ReasonPhrase : null
                    };
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return Failed("Cannot connect to destination host");
            }
        }

        static WebResult Failed(string error)
        {
            return new WebResult { Error = error, NetworkError = true };
        }

        public static string Decode(byte[] data)
        {
            return Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        }
    }
}
