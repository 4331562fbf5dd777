// Stand-in for the engine's web requests (UnityWebRequest, WWW): real HTTP, with host names mapped by UNITY_HOST_MAP.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly Task task;

        internal AsyncOperation(Task task)
        {
            this.task = task;
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        // Frames run faster than real time, so the loop waits for the answer rather than polling.
        internal void Wait()
        {
            // The wait is capped at ten seconds, and if that passes the task may still be running,
            // so isDone can stay false afterwards.
            task.Wait(TimeSpan.FromSeconds(10));
        }
    }

    public class WWW : IDisposable
    {
        internal readonly AsyncOperation operation;

        public WWW(string url)
        {
            operation = new AsyncOperation(Task.Run(async () =>
            {
                try
                {
                    var response = await Web.Get(url);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }));
        }

        public bool isDone
        {
            get { return operation.isDone; }
        }

        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public Texture2D textureNonReadable
        {
            get { return new Texture2D(bytes); }
        }

        /// <summary>
        /// The body is empty in this stub, unlike Unity, where Dispose releases the request and
        /// aborts it if it is still running; here a pending download keeps going.
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal static class Web
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // UNITY_HOST_MAP="time.example=127.0.0.1:8080" turns https://time.example/x into http://127.0.0.1:8080/x.
        internal static Task<HttpResponseMessage> Get(string url)
        {
            var uri = new Uri(url);
            var mapping = (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "").Split(',')
                .Select(entry => entry.Split('=')).FirstOrDefault(entry => entry.Length == 2 && entry[0].Trim() == uri.Host);
            return Client.GetAsync(mapping == null ? url : "http://" + mapping[1].Trim() + uri.PathAndQuery);
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private HttpResponseMessage response;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url);
        }

        public string error { get; private set; }

        /// <summary>A network error; an HTTP error status is not one.</summary>
        public bool isError
        {
            get { return error != null; }
        }

        public long responseCode
        {
            get { return response == null ? 0 : (long)response.StatusCode; }
        }

        public AsyncOperation Send()
        {
            return new AsyncOperation(Task.Run(async () =>
            {
                try
                {
                    response = await Web.Get(url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }));
        }

        public string GetResponseHeader(string name)
        {
            if (response == null)
            {
                return null;
            }
            var header = response.Headers.NonValidated.Concat(response.Content.Headers.NonValidated)
                .FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            return header.Key == null ? null : string.Join(", ", header.Value);
        }

        public void Dispose()
        {
            if (response != null)
            {
                response.Dispose();
            }
        }
    }
}
