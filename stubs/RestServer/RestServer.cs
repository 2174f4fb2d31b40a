/*
 * Stand-in for the application server that RestClient and RestClientPoxy talk to, which can't be
 * had here. It listens on http://127.0.0.1:PORT/ and keeps its sessions in memory:
 * - .../login?getSalt=true answers a new random salt;
 * - .../login with the body fields userName and password opens a session and redirects (302) to
 *   .../sso with the cookies JwtAuth and SESSION and the user's headers; a missing field gets 401;
 * - .../sso with a known JwtAuth cookie answers a new JSESSIONID and the SESSION;
 * - .../signout ends the session, .../keepalive answers true for a live session;
 * - every other path needs a live SESSION cookie, else it redirects to .../loginTimeOut;
 *   .../echo/... answers what it received as JSON, and any other path gets 404.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace RestServer
{
    public class AppServer : IDisposable
    {
        private static readonly string[] UserHeaders = { "code", "app_id", "language", "orgnization_no", "access_code", "access_type" };
        private readonly HttpListener listener = new HttpListener();
        // SESSION -> user, JwtAuth -> SESSION
        private readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public AppServer(int port)
        {
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
        }

        public string Prefix { get; private set; }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                Handle(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Answer(context.Response, 500, e.ToString());
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var cookies = ReadPairs(request.Headers["Cookie"], ';');
            string sessionId = cookies.ContainsKey("SESSION") ? cookies["SESSION"] : null;
            string user;

            if (path.EndsWith("/login") && request.QueryString["getSalt"] == "true")
            {
                Answer(response, 200, NewId());
            }
            else if (path.EndsWith("/login"))
            {
                var fields = ReadPairs(body, '&');
                var missing = new[] { "userName", "password" }.Where(o => !fields.ContainsKey(o) || fields[o] == "").ToList();
                if (missing.Any())
                {
                    Answer(response, 401, "Login refused, missing: " + string.Join(", ", missing));
                    return;
                }
                string session = NewId(), jwt = NewId();
                sessions[session] = fields["userName"];
                tokens[jwt] = session;
                response.Headers.Add("Set-Cookie", "JwtAuth=" + jwt + "; SESSION=" + session + "; Path=/");
                response.Headers.Add("user_id", fields["userName"]);
                foreach (var header in UserHeaders.Where(fields.ContainsKey))
                {
                    response.Headers.Add(header, fields[header]);
                }
                Redirect(response, request, "/sso");
            }
            else if (path.EndsWith("/sso"))
            {
                string session;
                if (!cookies.ContainsKey("JwtAuth") || !tokens.TryGetValue(cookies["JwtAuth"], out session) || !sessions.ContainsKey(session))
                {
                    Answer(response, 401, "Unknown token");
                    return;
                }
                response.Headers.Add("Set-Cookie", "JSESSIONID=" + NewId() + "; SESSION=" + session + "; Path=/");
                Answer(response, 200, "true");
            }
            else if (path.EndsWith("/signout"))
            {
                if (sessionId != null)
                {
                    sessions.TryRemove(sessionId, out user);
                }
                Answer(response, 200, "true");
            }
            else if (sessionId == null || !sessions.TryGetValue(sessionId, out user))
            {
                string login = path.EndsWith("/keepalive") ? "/login" : "/loginTimeOut";
                Redirect(response, request, login);
            }
            else if (path.EndsWith("/keepalive"))
            {
                Answer(response, 200, "true");
            }
            else if (path.Contains("/echo/"))
            {
                response.ContentType = "application/json";
                Answer(response, 200, new JavaScriptSerializer().Serialize(new Dictionary<string, object>
                {
                    { "Method", request.HttpMethod },
                    { "Path", path },
                    { "Query", Uri.UnescapeDataString(request.Url.Query.TrimStart('?')) },
                    { "ContentType", request.ContentType },
                    { "Body", body },
                    { "UserId", user },
                }));
            }
            else
            {
                Answer(response, 404, "No such path: " + path);
            }
        }

        /// <summary>
        /// Reads name=value pairs: a form body split on '&amp;', a Cookie header on ';'. The first value of a name wins.
        /// </summary>
        private static Dictionary<string, string> ReadPairs(string text, char separator)
        {
            var pairs = new Dictionary<string, string>();
            foreach (var pair in (text ?? "").Split(separator).Select(o => o.Split(new[] { '=' }, 2)).Where(o => o.Length == 2))
            {
                string name = pair[0].Trim();
                if (!pairs.ContainsKey(name))
                {
                    pairs[name] = pair[1];
                }
            }
            return pairs;
        }

        /// <summary>
        /// Redirects to the request's URL with its last segment replaced, e.g. .../api/login to .../api/sso.
        /// </summary>
        private static void Redirect(HttpListenerResponse response, HttpListenerRequest request, string replacement)
        {
            string url = request.Url.GetLeftPart(UriPartial.Path);
            response.RedirectLocation = url.Substring(0, url.LastIndexOf('/')) + replacement;
            Answer(response, 302, "");
        }

        private static void Answer(HttpListenerResponse response, int status, string text)
        {
            var buffer = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
            response.Close();
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
