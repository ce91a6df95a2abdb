// Part of the game server stand-in: the HTTP API (token, version configuration, register, forgot
// password, dealer configuration) and the location lookup the client's fixed address is mapped to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly HashSet<string> apiTokens = new HashSet<string>();
        readonly Dictionary<string, Func<Dictionary<string, string>, HttpListenerRequest, JsonNode>> routes =
            new Dictionary<string, Func<Dictionary<string, string>, HttpListenerRequest, JsonNode>>();

        /// <summary>
        /// Serves path with a handler of the request's form fields; a null answer is a 401.
        /// </summary>
        public void Route(string path, Func<Dictionary<string, string>, HttpListenerRequest, JsonNode> handler)
        {
            routes[path] = handler;
        }

        void InitHttp()
        {
            Route("/geo", (form, request) => data["location"].DeepClone());
            Route("/api/initialize", (form, request) =>
            {
                if (Field(form, "api_key") != (string)data["api"]["key"] || Field(form, "api_secret") != (string)data["api"]["secret"]) return null;
                string token = Guid.NewGuid().ToString("N");
                apiTokens.Add(token);
                return new JsonObject { ["status"] = 0, ["data"] = token };
            });
            Route("/api/version_configure", (form, request) => new JsonObject { ["status"] = 0, ["data"] = data["version"].DeepClone() });
        }

        public static string Field(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Whether the request carries a token the API issued.
        /// </summary>
        public bool HasToken(HttpListenerRequest request)
        {
            string token = request.Headers["token"];
            return token != null && apiTokens.Contains(token);
        }

        void ServeHttp()
        {
            while (running)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("server http: " + ex);
                    try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in body.Split('&').Where(p => p.Length > 0))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
            }
            Func<Dictionary<string, string>, HttpListenerRequest, JsonNode> handler;
            JsonNode answer = null;
            int status = 404;
            if (routes.TryGetValue(context.Request.Url.AbsolutePath, out handler))
            {
                lock (sync) answer = handler(form, context.Request);
                status = answer == null ? 401 : 200;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "{\"status\":" + status + "}" : answer.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
