// Stand-in for Unity's UnityWebRequest: real HTTP. The setting SCORES_SERVER (such as http://127.0.0.1:5080)
// takes the place of the scheme and host of every request.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly HttpRequestMessage _request;

        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError;
        public bool isHttpError;
        public string error;

        private UnityWebRequest(HttpMethod method, string url, string body = null)
        {
            string server = Environment.GetEnvironmentVariable("SCORES_SERVER");
            var uri = new Uri(url);
            // Unity sends to the URL as given; here, with SCORES_SERVER set, only the URL's path
            // and query are kept, so its port is replaced too.
            _request = new HttpRequestMessage(method, string.IsNullOrEmpty(server) ? uri : new Uri(new Uri(server), uri.PathAndQuery));
            _request.Content = body == null ? null : new ByteArrayContent(Encoding.UTF8.GetBytes(body));
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri);

        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(HttpMethod.Put, uri, bodyData);

        public void SetRequestHeader(string name, string value)
        {
            if (!_request.Headers.TryAddWithoutValidation(name, value))
            {
                _request.Content?.Headers.TryAddWithoutValidation(name, value);
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Send());

        private async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await Client.SendAsync(_request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                isHttpError = (int)response.StatusCode >= 400;
                error = isHttpError ? $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}" : null;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
