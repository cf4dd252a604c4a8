// Replacement for BestHTTP, with the members src/ calls. Requests really go out (HttpClient) on a
// background task and every callback runs on the main thread during a frame. States: Finished for
// any HTTP status, Error with the exception, TimedOut after Timeout, Aborted. AddField sends a
// form (multipart with AddBinaryData), RawData raw bytes; with UseStreaming the body arrives in
// fragments of StreamFragmentSize through Processing callbacks, then Finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityStandIn;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }
    /// <summary>
    /// Run never produces ConnectionTimedOut: any cancellation by Timeout, including while
    /// connecting, gives TimedOut. BestHTTP reports ConnectionTimedOut when connecting takes longer
    /// than its ConnectTimeout.
    /// </summary>
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPRequest : IDisposable
    {
        readonly OnRequestFinishedDelegate callback;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file, string mime)> binaries = new List<(string, byte[], string, string)>();
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        int world;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public object Tag { get; set; }
        /// <summary>
        /// Stored but never read by this stub. In BestHTTP it keeps the request away from its
        /// response cache.
        /// </summary>
        public bool DisableCache { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public byte[] RawData { get; set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4 * 1024;

        public void SetHeader(string name, string value) { headers[name] = value; }
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType) { binaries.Add((fieldName, content, fileName, mimeType)); }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            world = Host.BeginPending();
            Task.Run(Run);
            return this;
        }

        public void Abort() { abort.Cancel(); }
        public void Dispose() { }

        async Task Run()
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(abort.Token);
            timeout.CancelAfter(Timeout);
            try
            {
                if (Uri.IsFile)
                {
                    bool exists = File.Exists(Uri.LocalPath);
                    var body = exists ? File.ReadAllBytes(Uri.LocalPath) : new byte[0];
                    Deliver(HTTPRequestStates.Finished, new HTTPResponse(exists ? 200 : 404, new Dictionary<string, List<string>>(), body, new List<byte[]> { body }, true), true);
                    return;
                }
                using var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
                foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                else if (binaries.Count > 0)
                {
                    var form = new MultipartFormDataContent();
                    foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
                    foreach (var b in binaries)
                    {
                        var part = new ByteArrayContent(b.data);
                        part.Headers.TryAddWithoutValidation("Content-Type", b.mime);
                        form.Add(part, b.field, b.file);
                    }
                    message.Content = form;
                }
                else if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);

                using var resp = await Fetch.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token);
                var heads = resp.Headers.Concat(resp.Content.Headers)
                    .ToDictionary(h => h.Key.ToLowerInvariant(), h => h.Value.ToList());
                int status = (int)resp.StatusCode;
                var stream = await resp.Content.ReadAsStreamAsync(timeout.Token);
                var all = new MemoryStream();
                var pendingFragments = new List<byte[]>();
                var buffer = new byte[Math.Max(1, StreamFragmentSize)];
                int filled = 0, read;
                while ((read = await stream.ReadAsync(buffer, filled, buffer.Length - filled, timeout.Token)) > 0)
                {
                    all.Write(buffer, filled, read);
                    filled += read;
                    if (UseStreaming && filled == buffer.Length)
                    {
                        var fragment = buffer.ToArray();
                        filled = 0;
                        Deliver(HTTPRequestStates.Processing, new HTTPResponse(status, heads, null, new List<byte[]> { fragment }, false), false);
                    }
                }
                if (filled > 0) pendingFragments.Add(buffer.Take(filled).ToArray());
                Deliver(HTTPRequestStates.Finished, new HTTPResponse(status, heads, all.ToArray(), UseStreaming ? pendingFragments : null, true), true);
            }
            catch (OperationCanceledException) when (abort.IsCancellationRequested)
            {
                Deliver(HTTPRequestStates.Aborted, null, true);
            }
            catch (OperationCanceledException)
            {
                Deliver(HTTPRequestStates.TimedOut, null, true);
            }
            catch (Exception e)
            {
                Exception = e;
                Deliver(HTTPRequestStates.Error, null, true);
            }
        }

        void Deliver(HTTPRequestStates state, HTTPResponse response, bool last)
        {
            Host.Post(() =>
            {
                State = state;
                try { callback?.Invoke(this, response); }
                catch (Exception e) { Debug.LogException(e); }
                finally { if (last) Host.EndPending(world); }
            }, world);
        }
    }

    public sealed class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers;
        List<byte[]> fragments;

        internal HTTPResponse(int status, Dictionary<string, List<string>> headers, byte[] data, List<byte[]> fragments, bool streamingFinished)
        {
            StatusCode = status;
            this.headers = headers;
            Data = data;
            this.fragments = fragments;
            IsStreamingFinished = streamingFinished;
        }

        public int StatusCode { get; private set; }
        /// <summary>
        /// Only 2xx counts as success here. BestHTTP's IsSuccess also counts 304.
        /// </summary>
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; private set; }
        public string DataAsText { get { return Data == null ? null : System.Text.Encoding.UTF8.GetString(Data); } }
        public bool IsStreamingFinished { get; private set; }

        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }

        public string GetFirstHeaderValue(string name)
        {
            return headers.TryGetValue(name.ToLowerInvariant(), out var v) ? v.FirstOrDefault() : null;
        }

        /// <summary>The fragments that arrived with this callback; each is handed out once.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            var f = fragments;
            fragments = null;
            return f;
        }
    }
}
