// Stand-in for Unity's UnityEngine.Networking: a real HTTP form post, nothing more.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Keeps every field added: names may repeat
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        string url;
        List<KeyValuePair<string, string>> fields;

        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest { url = uri, fields = new List<KeyValuePair<string, string>>(formData.fields) };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unlike Unity, which attempts the request whatever the reachability, this stub reads
            // reachability at send time and, when offline, fails with the host-resolution message
            // without touching the network.
            bool offline = Application.internetReachability == NetworkReachability.NotReachable;
            Task task = Task.Run(async () =>
            {
                try
                {
                    if (offline) throw new HttpRequestException("Cannot resolve destination host");
                    HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(fields));
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
            return new UnityWebRequestAsyncOperation { finished = () => task.IsCompleted };
        }
    }
}
