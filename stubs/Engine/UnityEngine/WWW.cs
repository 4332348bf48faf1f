// Stand-in for the Unity engine (UnityEngine): WWW as a real HTTP request run in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Derives from no yield instruction here, whereas Unity's WWW is a CustomYieldInstruction that
    /// a coroutine can wait on until isDone.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient sClient = new HttpClient();
        readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        readonly Task mTask;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            mTask = Task.Run(() => Send(url, postData, headers));
        }

        public bool isDone => mTask.IsCompleted;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var header in headers)
                        if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) && !request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var response = await sClient.SendAsync(request, mCancel.Token);
                bytes = await response.Content.ReadAsByteArrayAsync(mCancel.Token);
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() => mCancel.Cancel();
    }
}
