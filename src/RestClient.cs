/*
 * Sends HTTP requests to a REST service and returns the response body as bytes, carrying session
 * state along in cookies and custom headers. MakeRequest builds an HttpWebRequest from EndPoint,
 * Method, PostData and PostBuf, and calls FillHeader to copy the fields of the shared SessionInfo
 * onto it. Endpoints ending in "login" go through GetLoginResponse, which fills Session from the
 * response and follows one redirect by hand. All other endpoints go through GetRequestResponse,
 * which waits on an asynchronous call with a timeout. The body is then read fully, and the method
 * throws on a redirect to a login or sign-out page or on any status other than 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public class RestClient
    {
        /// <summary>
        /// Sent as the EquipmentType cookie on every request, both by FillHeader and by the login
        /// redirect in GetLoginResponse.
        /// </summary>
        private static string _equipmentType = "EPD";

        /// <summary>
        /// Backing field, so that the Method setter can also change ContentType.
        /// </summary>
        private HttpVerb _method;

        private string _sessionId;

        /// <summary>
        /// 3 * 3600 * 1000 = 10,800,000 ms. The same value is used for the request timeouts and for
        /// the wait in GetRequestResponse.
        /// </summary>
        private const int timeout = 3 * 3600 * 1000; //3 * 3600 * 1000 3h

        /// <summary>
        /// EndPoint and ContentType stay null here, so the caller must set them before calling
        /// MakeRequest.
        /// </summary>
        public RestClient(SessionInfo session)
        {
            this.Session = session;
        }

        public string EndPoint { get; set; }
        /// <summary>
        /// Setting POST switches ContentType to form encoding. The constructors then set
        /// ContentType to "text/xml" afterwards, so new RestClient(url, HttpVerb.POST) still ends
        /// up with "text/xml". Only assigning Method = POST after construction gives
        /// "application/x-www-form-urlencoded".
        /// </summary>
        public HttpVerb Method
        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
                if (_method == HttpVerb.POST)
                {
                    ContentType = "application/x-www-form-urlencoded";
                }
            }
        }
        public string ContentType { get; set; }

        /// <summary>
        /// Each key's Name and IsBody decide whether a value fills a "{Name}" placeholder in
        /// EndPoint or goes into the request body.
        /// </summary>
        public IDictionary<PathVariableAttribute, string> PostData { get; set; }

        /// <summary>
        /// A raw body. For POST it is written in place of any body built from PostData.
        /// </summary>
        public byte[] PostBuf { get; set; }

        /// <summary>
        /// Must be non-null before MakeRequest, because FillHeader reads its fields before any
        /// request is sent.
        /// </summary>
        public SessionInfo Session { get; set; }

        /// <summary>
        /// Each assignment also resets process-wide ServicePointManager settings, which affect
        /// every later HttpWebRequest in the process. These are a limit of 50 connections per
        /// endpoint, TLS 1.0 to 1.2, and a certificate callback that accepts only when there are no
        /// SSL policy errors.
        /// </summary>
        public static string EquipmentType
        {
            get
            {
                return _equipmentType;
            }
            set
            {
                ServicePointManager.DefaultConnectionLimit = 50;
                ServicePointManager.ServerCertificateValidationCallback =
                    (s, c, c1, e1) => { return e1 == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 |
                                                       SecurityProtocolType.Tls12;
                _equipmentType = value;
            }
        }

        public RestClient()
        {
            EndPoint = "";
            Method = HttpVerb.GET;
            ContentType = "text/xml";
        }

        public RestClient(string endpoint)
        {
            EndPoint = endpoint;
            Method = HttpVerb.GET;
            ContentType = "text/xml";
        }

        public RestClient(string endpoint, HttpVerb method)
        {
            EndPoint = endpoint;
            Method = method;
            ContentType = "text/xml";
        }

        public RestClient(string endpoint, HttpVerb method, string postData)
        {
            this.EndPoint = endpoint;
            this.Method = method;
            this.ContentType = "text/xml";
        }

        /// <summary>
        /// Reaches the non-public InnerCollection property of the header object by reflection and
        /// writes the value into that NameValueCollection directly, rather than through the
        /// WebHeaderCollection indexer. If the property is not found, nothing is written.
        /// </summary>
        public static void SetHeaderValue(WebHeaderCollection header, string name, string value)
        {
            var property = typeof(WebHeaderCollection).GetProperty("InnerCollection",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (property != null)
            {
                var collection = property.GetValue(header, null) as System.Collections.Specialized.NameValueCollection;
                collection[name] = value;
            }

        }

        /// <summary>
        /// Returns the full response body, or null when the body is empty or has no stream.
        /// EndPoint is changed in place when placeholders are filled, so a second call on the same
        /// instance finds no placeholders left.
        /// </summary>
        public byte[] MakeRequest()
        {
            ServicePointManager.Expect100Continue = false;
            HttpWebRequest request;
            // Entries are filled into the URL or body only when PostData or PostBuf has content.
            // Otherwise a bare request with no body is built further down.
            if ((PostData != null && PostData.Any()) || (PostBuf != null && PostBuf.Any()))
            {
                if (Method == HttpVerb.POST)
                {
                    StringBuilder sb = new StringBuilder();
                    if (PostData != null)
                    {
                        // Fills the non-body placeholders with URL-encoded values. For example,
                        // EndPoint ".../items/{id}" with Name "id" and value "a b" becomes
                        // ".../items/a+b".
                        foreach (var item in PostData.Where(o => !o.Key.IsBody).ToList())
                        {
                            if (this.EndPoint.Contains("{" + item.Key.Name + "}"))
                            {
                                string value = System.Web.HttpUtility.UrlEncode(item.Value);
                                this.EndPoint = this.EndPoint.Replace("{" + item.Key.Name + "}", value);
                            }
                        }
                        int i = 0;
                        var bodys = PostData.Where(o => o.Key.IsBody).ToDictionary(o => o.Key, o => o.Value);
                        // Two or more body entries are joined as "n1=v1&n2=v2" without encoding
                        // the values, while a single entry is sent as its bare value with no name.
                        if (bodys.Count > 1)
                        {
                            foreach (var pathV in bodys.Keys)
                            {
                                if (i > 0)
                                {
                                    sb.AppendFormat("&{0}={1}", pathV.Name, bodys[pathV]);
                                }
                                else
                                {
                                    sb.AppendFormat("{0}={1}", pathV.Name, bodys[pathV]);
                                }
                                i++;
                            }
                        }
                        else if (bodys.Count == 1)
                        {
                            sb.Append(bodys.Values.FirstOrDefault());
                        }
                    }
                    request = WebRequest.Create(EndPoint) as HttpWebRequest;
                    request.Timeout = timeout;
                    request.ReadWriteTimeout = timeout;
                    FillHeader(request);
                    request.Method = Method.ToString();
                    request.ContentLength = 0;
                    request.ContentType = ContentType;
                    request.ServicePoint.Expect100Continue = false;
                    // When only placeholder entries exist, sb is empty, so the else branch writes
                    // a zero-length body.
                    if (PostBuf != null && PostBuf.Any())
                    {
                        request.ContentLength = PostBuf.Length;

                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(PostBuf, 0, PostBuf.Length);
                        }
                    }
                    else
                    {
                        byte[] formData = Encoding.UTF8.GetBytes(sb.ToString());
                        request.ContentLength = formData.Length;

                        // Send the request:
                        using (Stream post = request.GetRequestStream())
                        {
                            post.Write(formData, 0, formData.Length);
                        }

                    }


                }
                else if (Method == HttpVerb.PUT)
                {
                    if (PostData != null)
                    {
                        // Iterates over a ToList copy so that matched entries can be removed from
                        // PostData, which is the caller's dictionary, during the loop. No body is
                        // written for PUT.
                        foreach (var item in PostData.ToList())
                        {
                            if (this.EndPoint.Contains("{" + item.Key.Name + "}"))
                            {
                                string value = System.Web.HttpUtility.UrlEncode(item.Value);
                                this.EndPoint = this.EndPoint.Replace("{" + item.Key.Name + "}", value);
                                this.PostData.Remove(item.Key);
                            }
                        }
                    }
                    request = WebRequest.Create(EndPoint) as HttpWebRequest;
                    request.Timeout = timeout;
                    request.ReadWriteTimeout = timeout;
                    FillHeader(request);
                    request.Method = Method.ToString();
                    request.ContentLength = 0;
                    request.ContentType = ContentType;

                }
                else
                {
                    request = WebRequest.Create(EndPoint) as HttpWebRequest;
                    request.Timeout = timeout;
                    request.ReadWriteTimeout = timeout;
                    FillHeader(request);
                    request.Method = Method.ToString();
                    request.ContentLength = 0;
                    request.ContentType = ContentType;
                }

            }
            else
            {
                request = WebRequest.Create(EndPoint) as HttpWebRequest;
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                FillHeader(request);
                request.Method = Method.ToString();
                request.ContentLength = 0;
                request.ContentType = ContentType;
            }
            // Auto-redirect is turned off below so that a redirect comes back as a response, which
            // lets the Location check further down detect an expired session.
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version11;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";
            request.Timeout = timeout;
            HttpWebResponse response = null;
            //响应最后返回的数据
            request.AllowAutoRedirect = false;//取消自动跳转

            try
            {
                // "login?getSalt=true" does not end with "login", so the salt request takes the
                // asynchronous path.
                if (EndPoint.EndsWith("login"))
                {
                    response = GetLoginResponse(request);
                }
                else
                {
                    WebException exception = null;
                    response = GetRequestResponse(request, out exception);
                    // An error is rethrown only when it carries no response. A WebException with a
                    // response, such as an HTTP 500, is passed on so that its body ends up in the
                    // exception message below.
                    if (response == null && exception != null)
                    {
                        throw exception;
                    }
                }
            }
            catch (WebException ex)
            {
                EdsLoggers.Error("EdsLogger", "Uri:" + this.EndPoint + Environment.NewLine + ex.ToString(), false);
                EdsLoggers.Error("WorkStationLogger", "Uri:" + this.EndPoint + Environment.NewLine + ex.ToString(), false);
                // If the failure has a response, that response is read below like a normal one and
                // then rejected by the status check.
                response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    throw ex;
                }
            }

            try
            {
                // The salt request is exempt from this check. For any other endpoint, a Location
                // ending in /login, /loginTimeOut or /signout is treated as an expired session.
                if (!EndPoint.EndsWith("login?getSalt=true") && response.Headers.AllKeys.Contains("Location"))
                {
                    if (response.Headers["Location"].EndsWith("/login") || response.Headers["Location"].EndsWith("/loginTimeOut") ||
                        response.Headers["Location"].EndsWith("/signout"))
                    {
                        throw new Exception.EpdSystemException("Session time out!" + response.Headers["Location"]);
                    }

                }



                var responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    // Reads in 1024-byte chunks until Read returns 0, copying only the n bytes
                    // actually read from each chunk.
                    List<byte> buf = new List<byte>();
                    byte[] b = new byte[1024];
                    int n = responseStream.Read(b, 0, b.Length);
                    while (n > 0)
                    {
                        buf.AddRange(b.Take(n));
                        n = responseStream.Read(b, 0, b.Length);
                    }
                    responseStream.Close();
                    responseStream.Dispose();
                    byte[] buffer = buf.ToArray();
                    // Any status other than 200 is rejected, including redirects that did not
                    // match the check above. The body is decoded as UTF-8 for the message.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        string errResponse = System.Text.Encoding.UTF8.GetString(buffer);
                        throw new EpdSystemException(string.Format("Request failed. Received HTTP {0} ({3}),Request Uri:{1} Response Uri: {4},ErrResponse: {2}", response.StatusCode, EndPoint, errResponse,
                           response.StatusDescription, response.ResponseUri.ToString()));
                    }
                    return buf.Any() ? buffer : null;
                }
                return null;
            }
            finally
            {
                // Runs on every exit, including the throws above, so the connection is released
                // after the body has been read.
                if (response != null)
                {
                    response.Close();
                }
                request.Abort();
            }

        }

        /// <summary>
        /// Starts an asynchronous request and blocks the calling thread on an AutoResetEvent until
        /// the callback stores the response or the error. The returned response is null when the
        /// failure had no response, and the WebException is handed back through the out parameter
        /// for the caller to rethrow.
        /// </summary>
        private HttpWebResponse GetRequestResponse(HttpWebRequest request, out WebException exception)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            TempReponseState state = new TempReponseState { Request = request, Waiter = waiter };
            request.BeginGetResponse(ar =>
            {
                var state1 = ar.AsyncState as TempReponseState;
                var request1 = state1.Request;
                HttpWebResponse response1;
                try
                {
                    response1 = request1.EndGetResponse(ar) as HttpWebResponse;
                }
                catch (WebException e)
                {
                    // The error's response, if there is one, is kept, so that MakeRequest can
                    // report the server's error body.
                    response1 = e.Response as HttpWebResponse;
                    state1.Exception = e;
                    if (response1 == null)
                    {
                        EdsLoggers.Error("EdsLogger", "Uri:" + this.EndPoint + Environment.NewLine + e.ToString(), false);
                        EdsLoggers.Error("WorkStationLogger", "Uri:" + this.EndPoint + Environment.NewLine + e.ToString(), false);
                    }
                }
                state1.Response = response1;
                
                // Signals only after Response and Exception are stored, so the waiting thread
                // reads both of them complete.
                state1.Waiter.Set();
            }, state);
            // If the wait times out, the request is aborted, so a late callback gets no response
            // that would stay open.
            bool isSucess = waiter.WaitOne(timeout);
            if (!isSucess)
            {
                request.Abort();
                throw new EpdSystemException("Session time out!" + request.RequestUri.ToString());
            }
            exception = state.Exception;
            return state.Response;
        }
        /// <summary>
        /// Carries the request and the event into the callback, and the response and error back out
        /// to the waiting thread.
        /// </summary>
        private class TempReponseState
        {
            public HttpWebResponse Response { get; set; }
            public HttpWebRequest Request { get; set; }
            public WebException Exception { get; set; }
            public AutoResetEvent Waiter { get; set; }

            public TempReponseState()
            {

            }
        }
        /// <summary>
        /// Sends the login request synchronously and copies the session headers code, app_id,
        /// user_id, language, orgnization_no, access_code and access_type into Session. A missing
        /// header sets its field to null. When the response sets cookies and redirects, it reads
        /// JwtAuth and SESSION from the cookies and, if a JWT is present, follows the redirect
        /// itself.
        /// </summary>
        private HttpWebResponse GetLoginResponse(HttpWebRequest request)
        {
            request.AllowAutoRedirect = false;//取消自动跳转,二次登录时使用
            HttpWebResponse response = null;

            if (Session == null)
            {
                Session = new SessionInfo(Thread.CurrentThread.ManagedThreadId);
            }
            try
            {
                response = request.GetResponse() as HttpWebResponse;
                string nextUrl = "";
                Session.Code = GetHeaderValue("code", response);
                Session.AppId = GetHeaderValue("app_id", response);
                Session.UserId = GetHeaderValue("user_id", response);
                Session.Language = GetHeaderValue("language", response);
                Session.OrgnizationNum = GetHeaderValue("orgnization_no", response);
                Session.AccessCode = GetHeaderValue("access_code", response);
                Session.AccessType = GetHeaderValue("access_type", response);
                if (response.Headers.AllKeys.Contains("Set-Cookie") && response.Headers.AllKeys.Contains("Location"))
                {
                    //获取响应中的Cookie
                    var responseCookies = response.Headers["Set-Cookie"];
                    // 获取响应中的应该跳转的URL
                    nextUrl = response.Headers["Location"];
                    // Only the first Set-Cookie value is split on ';', so cookie attributes such
                    // as Path show up as items here too. An item may follow a space after ';'.
                    var cookies = responseCookies.Split(new char[] { ';' },
                        StringSplitOptions.RemoveEmptyEntries);
                    // For example, "JwtAuth=xyz; Path=/" splits into "JwtAuth=xyz" and " Path=/",
                    // giving jwt "xyz".
                    string jwt = cookies.FirstOrDefault(o => o.Trim().StartsWith("JwtAuth="));
                    if (jwt != null)
                    {
                        jwt = jwt.Trim().Substring("JwtAuth=".Length);
                    }
                    string session = cookies.FirstOrDefault(o => o.Trim().Contains("SESSION="));
                    if (session != null)
                    {
                        // IndexOf skips any leading space, so " SESSION=abc" gives "abc".
                        session = session.Substring(session.IndexOf("SESSION=") + "SESSION=".Length);
                        Session.SessionId = session;
                    }
                    else
                    {
                        // Without a new SESSION cookie, the session already held is reused for the
                        // redirect.
                        session = Session.SessionId;
                    }
                    if (!string.IsNullOrEmpty(jwt))
                    {
                        //开始从重定向的URL获取cookie
                        request = WebRequest.Create(nextUrl) as HttpWebRequest;
                        // With SESSION "abc" and JWT "xyz", the Cookie header becomes
                        // "EquipmentType=EPD;SESSION=abc;JwtAuth=xyz". This follow-up request does
                        // not set AllowAutoRedirect, so it keeps the default handling of
                        // redirects.
                        request.Method = HttpVerb.GET.ToString();
                        request.ContentLength = 0;
                        request.ContentType = ContentType;
                        if (request.Headers.AllKeys.Contains("Cookie"))
                        {
                            request.Headers["Cookie"] = request.Headers["Cookie"] + ";EquipmentType=" + EquipmentType;
                        }
                        else
                        {
                            request.Headers["Cookie"] = "EquipmentType=" + EquipmentType;
                        }
                        request.Headers["Cookie"] = request.Headers["Cookie"] + (session != null ? ";SESSION=" + session : "") + ";JwtAuth=" + jwt;
                        request.KeepAlive = false;
                        request.ProtocolVersion = HttpVersion.Version11;
                        request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";

                        request.Timeout = timeout;
                        // 第一次登录的响应已读完, 先关闭再取跳转后的响应
                        response.Close();
                        response = (HttpWebResponse)request.GetResponse();
                        if (response.Headers.AllKeys.Contains("Set-Cookie"))
                        {
                            var responseCookies2 = response.Headers["Set-Cookie"];
                            var cookies2 = responseCookies2.Split(new char[] { ';' },
                                StringSplitOptions.RemoveEmptyEntries);
                            // JSessionId is overwritten with null when the second response has no
                            // JSESSIONID cookie.
                            string jSession = cookies2.FirstOrDefault(o => o.Trim().StartsWith("JSESSIONID="));
                            if (jSession != null)
                            {
                                jSession = jSession.Trim().Substring("JSESSIONID=".Length);
                            }
                            session = cookies2.FirstOrDefault(o => o.Trim().Contains("SESSION="));
                            if (session != null)
                            {
                                session = session.Substring(session.IndexOf("SESSION=") + "SESSION=".Length);
                                Session.SessionId = session;
                            }
                            Session.JSessionId = jSession;
                        }
                    }
                    // Set even when no JwtAuth cookie was found, which leaves JwtAuth null.
                    Session.JwtAuth = jwt;
                }

                //将会话信息存入静态属性,为给每个线程提供Session
                RestClientPoxy.Session = Session;
            }
            catch (WebException ex)
            {
                EdsLoggers.Error("WorkStationLogger", "Uri:" + this.EndPoint + Environment.NewLine + ex.ToString(), false);
                EdsLoggers.Error("EdsLogger", "Uri:" + this.EndPoint + Environment.NewLine + ex.ToString(), false);
                response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    throw ex;
                }
            }

            // When a JWT was found, this is the response to the redirected request; otherwise it
            // is the first login response.
            return response;
        }

        /// <summary>
        /// AllKeys.Contains compares the names exactly, so a header sent as "Code" is not found for
        /// "code", and null is returned.
        /// </summary>
        private string GetHeaderValue(string key, HttpWebResponse response)
        {

            if (response.Headers.AllKeys.Contains(key))
            {
                return response.Headers[key];
            }
            return null;
        }

        /// <summary>
        /// 填充COOKIE和SESSIONID
        /// </summary>
        /// <param name="request"></param>
        private void FillHeader(HttpWebRequest request)
        {
            // Builds the Cookie header from Session, replacing any Cookie header already there.
            // For example, SessionId "abc", JSessionId null and JwtAuth "xyz" give
            // "SESSION=abc;JwtAuth=xyz", and then ";EquipmentType=EPD" is appended below.
            if (!string.IsNullOrEmpty(Session.SessionId))
            {
                if (request.Headers.AllKeys.Contains("Cookie"))
                {
                    if (Session.JSessionId != null)
                    {
                        request.Headers["Cookie"] = string.Format("SESSION={0};JSESSIONID={1};JwtAuth={2}",
                            Session.SessionId, Session.JSessionId, Session.JwtAuth);
                    }
                    else
                    {
                        request.Headers["Cookie"] = string.Format("SESSION={0};JwtAuth={1}",
                            Session.SessionId, Session.JwtAuth);
                    }

                }
                else
                {
                    if (Session.JSessionId != null)
                    {
                        request.Headers.Add("Cookie",
                            string.Format("SESSION={0};JSESSIONID={1};JwtAuth={2}",
                            Session.SessionId, Session.JSessionId, Session.JwtAuth));
                    }
                    else
                    {
                        request.Headers.Add("Cookie",
                            string.Format("SESSION={0};JwtAuth={1}"
                            , Session.SessionId, Session.JwtAuth));
                    }
                }
            }
            // EquipmentType is always sent, even without a session.
            if (request.Headers.AllKeys.Contains("Cookie"))
            {
                request.Headers["Cookie"] = request.Headers["Cookie"] + ";EquipmentType=" + EquipmentType;
            }
            else
            {
                request.Headers["Cookie"] = "EquipmentType=" + EquipmentType;
            }
            // Each custom header is added only when its Session field has a value, so empty fields
            // add no header at all.
            if (!string.IsNullOrEmpty(Session.Salt))
            {
                request.Headers["salt"] = Session.Salt;
            }

            if (!string.IsNullOrEmpty(Session.OrgnizationNum))
            {
                request.Headers["orgnization_no"] = Session.OrgnizationNum;
            }

            if (!string.IsNullOrEmpty(Session.Code))
            {
                request.Headers["code"] = Session.Code;
            }

            if (!string.IsNullOrEmpty(Session.AppId))
            {
                request.Headers["app_id"] = Session.AppId;
            }

            if (!string.IsNullOrEmpty(Session.UserId))
            {
                request.Headers["user_id"] = Session.UserId;
            }

            if (!string.IsNullOrEmpty(Session.Language))
            {
                request.Headers["language"] = Session.Language;
            }

            if (!string.IsNullOrEmpty(Session.AccessType))
            {
                request.Headers["access_type"] = Session.AccessType;
            }

            if (!string.IsNullOrEmpty(Session.AccessCode))
            {
                request.Headers["access_code"] = Session.AccessCode;
            }

        }

    }
}
