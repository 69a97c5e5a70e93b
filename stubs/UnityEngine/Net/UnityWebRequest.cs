// Stand-in for the Unity engine: UnityWebRequest, its async operation and download handler (UnityEngine.Networking).
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        NetTransfer transfer;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest { url = uri, method = "GET", downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            transfer = new NetTransfer(method, url, null, null);
            if (downloadHandler != null) downloadHandler.transfer = transfer;
            return new UnityWebRequestAsyncOperation(this);
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public bool isDone => transfer != null && transfer.done;
        public string error => isDone ? transfer.error : null;
        public bool isNetworkError => isDone && transfer.networkError;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        /// <summary>
        /// Progress jumps from 0 to 1 here, whereas Unity reports intermediate values while the
        /// transfer runs.
        /// </summary>
        public override float progress => webRequest.isDone ? 1f : 0f;
    }

    public class DownloadHandler
    {
        internal NetTransfer transfer;
        public byte[] data => transfer != null && transfer.done ? transfer.body : null;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
