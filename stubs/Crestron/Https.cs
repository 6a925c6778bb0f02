/*
 * Stand-in for the control processor's SDK (Crestron.SimplSharp.Net.Https): an HTTPS client with
 * only the members that this project calls, handing on to System.Net.Http (http and https alike).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace Crestron.SimplSharp.Net.Https
{
    public enum RequestType
    {
        Get = 0,
        Post = 1
    }

    public class HttpsHeader
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        public HttpsHeader(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public class HttpsHeaders
    {
        internal readonly List<HttpsHeader> Items = new List<HttpsHeader>();

        public void AddHeader(HttpsHeader header) { Items.Add(header); }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var header in Items) text.AppendFormat("{0}: {1}\r\n", header.Name, header.Value);
            return text.ToString();
        }
    }

    public class UrlParser
    {
        internal Uri Uri { get; private set; }

        public void Parse(string url) { Uri = new Uri(url); }
    }

    public class HttpsClientRequest
    {
        public HttpsHeaders Header { get; } = new HttpsHeaders();
        public string ContentString { get; set; }
        public RequestType RequestType { get; set; }
        public UrlParser Url { get; } = new UrlParser();
    }

    public class HttpsClientResponse
    {
        public int Code { get; internal set; }
        public string ContentString { get; internal set; }
        public int ContentLength { get; internal set; }
    }

    public class HttpsClient : IDisposable
    {
        private readonly HttpClient _client = new HttpClient();

        public bool TimeoutEnabled { get; set; }
        public bool KeepAlive { get; set; }

        public HttpsClientResponse Dispatch(HttpsClientRequest request)
        {
            // Only a fixed 30-second limit is set here, while the SDK's client takes its limit
            // from its own Timeout property. With TimeoutEnabled false, HttpClient's default of
            // 100 seconds still applies.
            if (TimeoutEnabled) _client.Timeout = TimeSpan.FromSeconds(30);
            var message = new HttpRequestMessage(request.RequestType == RequestType.Post ? HttpMethod.Post : HttpMethod.Get, request.Url.Uri);
            message.Headers.ConnectionClose = !KeepAlive;
            message.Content = new StringContent(request.ContentString ?? "", Encoding.UTF8, "application/json");
            foreach (var header in request.Header.Items)
            {
                // The content's length is set by the content itself.
                if (header.Name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                if (!message.Headers.TryAddWithoutValidation(header.Name, header.Value))
                {
                    message.Content.Headers.Remove(header.Name);
                    message.Content.Headers.TryAddWithoutValidation(header.Name, header.Value);
                }
            }

            using (var response = _client.Send(message))
            using (var reader = new StreamReader(response.Content.ReadAsStream()))
            {
                var content = reader.ReadToEnd();
                return new HttpsClientResponse { Code = (int)response.StatusCode, ContentString = content, ContentLength = content.Length };
            }
        }

        public void Dispose() { _client.Dispose(); }
    }
}
