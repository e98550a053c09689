// Stand-in for Unity's DownloadHandler: the body of the response.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
