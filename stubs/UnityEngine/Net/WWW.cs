// Stand-in for the Unity engine: WWW (legacy web request, a yield instruction until done).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly NetTransfer transfer;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) { transfer = new NetTransfer("POST", url, form.data, form.headers); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            transfer = new NetTransfer(postData == null ? "GET" : "POST", url, postData, headers);
        }

        public bool isDone => transfer.done;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? transfer.error : null;
        public byte[] bytes => isDone ? transfer.body : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Dictionary<string, string> responseHeaders => isDone ? transfer.headers : new Dictionary<string, string>();
        // The transfer holds no native resources here, so there is nothing to release.
        public void Dispose() { }
    }
}
