// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET through HttpClient, awaited by a coroutine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Each request here gives up after 10 seconds, while a UnityWebRequest has no timeout
        /// unless its timeout property is set.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        Task task;

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(Engine.WebRoute?.Invoke(uri) ?? uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await Client.GetAsync(url);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    // Any status outside 2xx counts as an HTTP error here; Unity sets isHttpError
                    // only for codes of 400 and up.
                    if (!response.IsSuccessStatusCode)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
            });
            return new UnityWebRequestAsyncOperation(task);
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            this.task = task;
        }

        internal override bool isDone => task.IsCompleted;
    }
}
