// Stand-in for the Unity engine: the transfer behind WWW and UnityWebRequest (HttpClient; FtpWebRequest for ftp://).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class NetTransfer
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool finished;
        public long code;
        public byte[] body = new byte[0];
        public string error;
        public bool networkError;
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public bool done => finished;

        public NetTransfer(string method, string url, byte[] data, IDictionary<string, string> requestHeaders)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)) Ftp(url);
                    else await Http(method, url, data, requestHeaders);
                }
                catch (Exception e)
                {
                    error = e.Message;
                    networkError = true;
                }
                finished = true;
            });
        }

        async Task Http(string method, string url, byte[] data, IDictionary<string, string> requestHeaders)
        {
            using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (data != null) request.Content = new ByteArrayContent(data);
            if (requestHeaders != null)
                foreach (KeyValuePair<string, string> h in requestHeaders)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            using HttpResponseMessage response = await client.SendAsync(request);
            body = await response.Content.ReadAsByteArrayAsync();
            code = (int)response.StatusCode;
            headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + code + " " + response.ReasonPhrase;
            foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
            foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
            if (code >= 400) error = code + " " + response.ReasonPhrase;
        }

        void Ftp(string url)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            using FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            using MemoryStream buffer = new MemoryStream();
            response.GetResponseStream().CopyTo(buffer);
            body = buffer.ToArray();
            code = (long)response.StatusCode;
        }
    }
}
