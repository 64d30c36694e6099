// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, UploadHandlerRaw,
// DownloadHandlerBuffer): real HTTP through HttpClient; a coroutine that yields SendWebRequest() waits
// until the answer or the error is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            _request = request;
        }

        public override bool isDone
        {
            get { return _request.isDone; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<Task> InFlight = new List<Task>();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private readonly string _url;
        private readonly string _method;
        private Task _task;
        private long _responseCode;

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Seconds; 0 waits without end.</summary>
        public int timeout { get; set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError
        {
            get { return _responseCode >= 400; }
        }

        public bool isDone
        {
            get { return _task != null && _task.IsCompleted; }
        }

        public void SetRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = Send();
            lock (InFlight)
            {
                InFlight.Add(_task);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Requests still waiting for their answer.</summary>
        internal static bool AnyInFlight
        {
            get
            {
                lock (InFlight)
                {
                    InFlight.RemoveAll(t => t.IsCompleted);
                    return InFlight.Count > 0;
                }
            }
        }

        /// <summary>
        /// Blocks up to the given real time for one request to finish, so that frames do not race
        /// ahead of the network while the game waits for an answer.
        /// </summary>
        internal static void WaitForAny(int milliseconds)
        {
            Task[] tasks;
            lock (InFlight)
            {
                InFlight.RemoveAll(t => t.IsCompleted);
                tasks = InFlight.ToArray();
            }
            if (tasks.Length > 0)
            {
                Task.WaitAny(tasks, milliseconds);
            }
        }

        private async Task Send()
        {
            var message = new HttpRequestMessage(new HttpMethod(_method), _url);
            // Needs an uploadHandler with data. Without one, this line throws, the task ends
            // faulted, and isDone turns true with error still null, whereas Unity sends the
            // request with no body.
            message.Content = new ByteArrayContent(uploadHandler.data);
            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using (var cancel = timeout > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new System.Threading.CancellationTokenSource())
            {
                try
                {
                    var response = await Client.SendAsync(message, cancel.Token).ConfigureAwait(false);
                    var body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    downloadHandler.data = body;
                    _responseCode = (long)response.StatusCode;
                    if (_responseCode >= 400)
                    {
                        error = "HTTP/1.1 " + _responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException)
                {
                    isNetworkError = true;
                    error = "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    // Here error takes the HttpClient exception message, not the error text that
                    // Unity itself reports.
                    isNetworkError = true;
                    error = e.Message;
                }
            }
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose frees the native request along with its upload and
        /// download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
