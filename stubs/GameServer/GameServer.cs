// The game server stand-in (the real server is a host and is not rebuilt). It serves /game/ on
// 127.0.0.1: deciphers what APIRequest sends (a GET's "code", a POST's form field "data"),
// keeps each request for a test to read, and answers every endpoint from answers.json beside the
// program, enciphered and URL-encoded as APIRequest reads it. login/uid gives a fresh uid to an
// empty one and gecai/getTi answers question ti; the rest is the data file's, which a test may
// change per endpoint. It also serves the songs and avatars its answers point at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        public sealed class Received
        {
            public string Endpoint;
            public Dictionary<string, string> Params;
            public Dictionary<string, string> Headers;
            public override string ToString() { return Endpoint + " " + string.Join("&", Params.Select(p => p.Key + "=" + p.Value)); }
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, JsonNode> answers = new Dictionary<string, JsonNode>();
        readonly List<string> songs;
        readonly List<Received> received = new List<Received>();
        int nextUid = 10001;

        public int Port { get; private set; }
        /// <summary>The API base, as APIRequest.kAPIBaseUrl wants it (with the trailing slash).</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/game/"; } }
        string Root { get { return "http://127.0.0.1:" + Port + "/"; } }

        public GameServer(string dataFile = null)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "answers.json")));
            songs = data["songs"].AsArray().Select(s => (string)s).ToList();
            foreach (var a in data["answers"].AsObject()) answers[a.Key] = a.Value.DeepClone();
        }

        /// <summary>Starts listening on the port (0: a free one) and returns this server.</summary>
        public GameServer Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(Root);
            listener.Start();
            Task.Run(Loop);
            return this;
        }

        public void Dispose()
        {
            try { listener.Stop(); } catch (ObjectDisposedException) { }
        }

        /// <summary>The answer the endpoint gives from now on; change it to reach another branch.</summary>
        public JsonNode Answer(string endpoint) { lock (answers) return answers[endpoint]; }

        public List<Received> Requests(string endpoint = null)
        {
            lock (received) return received.Where(r => endpoint == null || r.Endpoint == endpoint).ToList();
        }

        public void ClearRequests() { lock (received) received.Clear(); }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.StartsWith("/game/") && answers.ContainsKey(path.Substring(6)))
                    Write(response, 200, "text/plain", Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(EncryptDecipherTool.Encrypt(Reply(path.Substring(6), context.Request)))));
                else if (path.StartsWith("/files/song") && path.EndsWith(".mp3"))
                    Write(response, 200, "audio/mpeg", new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, 0 });
                else if (path.StartsWith("/files/avatar") && path.EndsWith(".png"))
                    Write(response, 200, "image/png", new UnityEngine.Texture2D(64, 64).EncodeToPNG());
                else
                    Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] " + e);
                Write(response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        static void Write(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            if (response.OutputStream.CanWrite) response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>"?k=v&amp;k=v" as APIRequest.ParamsUrlFromDict writes it, deciphered.</summary>
        static Dictionary<string, string> Params(HttpListenerRequest request)
        {
            string sealedText;
            if (request.HttpMethod == "GET") sealedText = HttpUtility.ParseQueryString(request.Url.Query)["code"];
            else
            {
                string body = new StreamReader(request.InputStream).ReadToEnd();
                sealedText = HttpUtility.UrlDecode(HttpUtility.ParseQueryString(body)["data"] ?? "");
            }
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(sealedText)) return result;
            foreach (var pair in EncryptDecipherTool.Decipher(sealedText).TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) result[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            return result;
        }

        string Reply(string endpoint, HttpListenerRequest request)
        {
            var p = Params(request);
            var headers = request.Headers.AllKeys.ToDictionary(k => k.ToLowerInvariant(), k => request.Headers[k]);
            lock (received) received.Add(new Received { Endpoint = endpoint, Params = p, Headers = headers });
            Console.WriteLine("[server] " + request.HttpMethod + " " + endpoint + " " + string.Join("&", p.Select(x => x.Key + "=" + x.Value)));
            JsonNode answer;
            lock (answers) answer = answers[endpoint].DeepClone();
            var data = answer["data"];
            if (endpoint == "login/uid")
            {
                p.TryGetValue("uid", out var uid);
                data["uid"] = string.IsNullOrEmpty(uid) ? (nextUid++).ToString() : uid;
            }
            else if (endpoint == "gecai/getTi")
            {
                int ti = p.TryGetValue("ti", out var t) && int.TryParse(t, out var n) ? n : 1;
                data["curr_ti"] = ti;
                var q = data["ti"];
                Question(q, "song_file", "result", "check", ti);
                Question(q, "next_song", "next_song_result", "next_song_check", ti + 1);
            }
            return answer.ToJsonString(new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }).Replace("{base}", Root);
        }

        /// <summary>Question n: its song on this server, three titles, the right one at n mod 3.</summary>
        void Question(JsonNode q, string song, string result, string check, int n)
        {
            if (!string.IsNullOrEmpty((string)q[song])) return;
            q[song] = "{base}files/song" + n + ".mp3";
            var options = Enumerable.Range(0, 3).Select(i => songs[(n + i * 3) % songs.Count]).ToList();
            string right = options[0];
            options.RemoveAt(0);
            options.Insert(n % 3, right);
            q[result] = right;
            q[check] = new JsonArray(options.Select(o => (JsonNode)o).ToArray());
        }
    }
}
