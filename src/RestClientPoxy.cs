/*
 * Serves as the base for REST service proxies. A derived class calls InvokeMethod with a
 * MethodInfo; InvokeMethod reads that method's WebInvokeAttribute and retries InnerInvokeMethod,
 * which builds a RestClient request from the arguments and turns the response bytes into the
 * method's return type. The constructor starts a background loop that sends keepalive requests and
 * raises ExcelEventBus.OnOffline when calls stop succeeding. Sessions sit in a static pool keyed
 * by thread id, with a shared default under -1. Static recording state collects per-method timings
 * between StartRecord and EndReocrd for one summary log.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public class RestClientPoxy:IDisposable
    {
        /// <summary>
        /// Ends the keepalive loop through Stop; the thread exits at its next wait, so a heartbeat
        /// already under way still finishes.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Idle time of three minutes after the last successful request, past which the loop sends
        /// a heartbeat.
        /// </summary>
        private const int keepAliveSpan = 180000;
        /// <summary>
        /// Two hours without a successful request makes the loop raise the offline event.
        /// </summary>
        private const int timeout = 7200000;
        /// <summary>
        /// Root shared by all proxies; RefreshUri appends each service interface's path to it.
        /// </summary>
        public static string BaseUri = "http://203.0.113.3:8000/";
        /// <summary>
        /// Cached service root; null until the Uri property first computes it.
        /// </summary>
        private string _uri;
        private Thread keepAliveThread;
        private bool _isRunning;
        /// <summary>
        /// Stop sets this to cut the loop's ten-minute wait short; it stays set until a wait
        /// consumes it.
        /// </summary>
        private System.Threading.AutoResetEvent _timeoutWaiter = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Time of the last successful heartbeat or service call; both thresholds in CheckTimeout
        /// measure from it.
        /// </summary>
        private DateTime lastInovkeTime;
        /// <summary>
        /// Failed heartbeats since the last success; more than three triggers the offline event.
        /// </summary>
        private int heartStopCount;
        /// <summary>
        /// Sessions are keyed by managed thread id; key -1 holds the default session used by
        /// threads that have none of their own. Threads set their sessions concurrently.
        /// </summary>
        private static IDictionary<int, SessionInfo> SessionPool = new ConcurrentDictionary<int, SessionInfo>();

        /// <summary>
        /// Starting the keepalive thread here means each proxy instance runs its own loop until
        /// Stop or Dispose.
        /// </summary>
        public RestClientPoxy()
        {
            Start();
        }

        /// <summary>
        /// Caches BaseUri joined with the RestServiceAttribute value of the first interface on the
        /// runtime type that carries one, with exactly one slash between them: a base ending in
        /// "a/" and a value "/b" give "a/b". Without such an interface the cache is BaseUri itself,
        /// and an empty BaseUri gives "" rather than the bare value. Call it again after changing
        /// BaseUri, since Uri reads the cache.
        /// </summary>
        public void RefreshUri()
        {
            _uri = BaseUri;

            var baseInteface = GetType().GetInterfaces().FirstOrDefault(o => o.GetCustomAttributes(typeof(RestServiceAttribute), false).Any());
            if (baseInteface != null)
            {
                var attribute = baseInteface.GetCustomAttributes(typeof(RestServiceAttribute), false).First();
                if ((attribute as RestServiceAttribute).Value != null)
                {
                    _uri = string.IsNullOrEmpty(_uri) ? "" : _uri.TrimEnd('/') + "/" + (attribute as RestServiceAttribute).Value.TrimStart('/');
                }
            }
        }

        private string Uri
        {
            get
            {
                if (_uri == null)
                {
                    RefreshUri();
                }
                return _uri;
            }
        }

        /// <summary>
        /// Resetting lastInovkeTime first keeps a restarted loop from seeing old idle time as a
        /// timeout. Each call creates a new thread.
        /// </summary>
        public void Start()
        {
            _isRunning = true;
            lastInovkeTime = DateTime.Now;
            // A background thread, so a caller that never disposes the proxy can still exit.
            keepAliveThread = new Thread(CheckTimeout);
            keepAliveThread.IsBackground = true;
            keepAliveThread.Start();
        }

        /// <summary>
        /// Clearing _isRunning ends the loop at its next check, and setting the event makes the
        /// current ten-minute wait return true so the loop breaks at once.
        /// </summary>
        public void Stop()
        {
            _isRunning = false;
            _timeoutWaiter.Set();
        }

        /// <summary>
        /// Sends a GET to Uri plus /keepalive. It runs on the keepalive thread, which sets no
        /// session of its own, so Session normally resolves to the default under key -1. Success
        /// resets the idle clock and the failure count; a failure is logged and counted instead of
        /// thrown.
        /// </summary>
        private bool HeartBeat()
        {
            try
            {
                var restClient = new RestClient()
                {
                    Session = Session,
                    EndPoint = Uri + "/keepalive",
                    Method = HttpVerb.GET,
                    ContentType = "application/json"
                };
                restClient.MakeRequest();
                lastInovkeTime = DateTime.Now;
                heartStopCount = 0;
            }
            catch (System.Exception ex)
            {
                EdsLoggers.Error("EdsLogger", "发送心跳失败!" + ex.ToString());
                heartStopCount++;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wakes every ten minutes and checks the offline conditions before deciding on a
        /// heartbeat. Example: four straight heartbeat failures make heartStopCount 4, which
        /// exceeds 3, so OnOffline is raised; when it returns true both counters reset, otherwise
        /// the same check fires again on the next wake. Because the wait is ten minutes, any wake
        /// at least three minutes after the last success sends a heartbeat.
        /// </summary>
        private void CheckTimeout()
        {
            while (_isRunning)
            {
                if (heartStopCount > 3 || (DateTime.Now - lastInovkeTime).TotalMilliseconds > timeout)
                {
                    if (ExcelEventBus.OnOffline())
                    {
                        lastInovkeTime = DateTime.Now;
                        heartStopCount = 0;
                    }
                }
                else if ((DateTime.Now - lastInovkeTime).TotalMilliseconds >= keepAliveSpan)
                {
                    HeartBeat();
                }
                // Returns true only when Stop has set the event; after a plain ten-minute timeout
                // it returns false and the loop repeats.
                if (_timeoutWaiter.WaitOne(600000))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the current thread's own entry, then the default under -1, then null. The setter
        /// stores the value for this thread and, only when no default exists yet, also as the
        /// default. Example: with an empty pool, thread 7 setting A fills keys 7 and -1; thread 9
        /// then setting B fills only 9; thread 12 reading gets A.
        /// </summary>
        public static SessionInfo Session
        {
            get
            {
                var threadId = Thread.CurrentThread.ManagedThreadId;
                if (!SessionPool.ContainsKey(threadId))
                {
                    threadId = -1;
                    if (!SessionPool.ContainsKey(threadId))
                    {
                        return null;
                    }
                }
                return SessionPool[threadId];
            }
            set
            {
                var threadId = Thread.CurrentThread.ManagedThreadId;
                SessionPool[threadId] = value;
                if (!SessionPool.ContainsKey(-1))
                {
                    SessionPool[-1] = value;
                }
            }
        }
        /// <summary>
        /// Unlike the Session setter, this replaces an existing default.
        /// </summary>
        public static void SetDefaultSession(SessionInfo session)
        {
            var defId = -1;
            SessionPool[defId] = session;
        }
        /// <summary>
        /// Creates a default SessionInfo with ThreadId -1 when none exists, then changes one field
        /// on it; the four setters after it work the same way. The Session setter and a login can
        /// store one instance under both a thread id and -1, so such a change also shows through
        /// that thread's entry.
        /// </summary>
        public static void SetDefaultSessionId(string value)
        {
            var defId = -1;
            if (!SessionPool.ContainsKey(defId))
            {
                SessionPool[defId] = new SessionInfo(defId);
            }
            SessionPool[defId].SessionId = value;
        }
        public static void SetDefaultSalt(string value)
        {
            var defId = -1;
            if (!SessionPool.ContainsKey(defId))
            {
                SessionPool[defId] = new SessionInfo(defId);
            }
            SessionPool[defId].Salt = value;
        }
        public static void SetDefaultJSessionId(string value)
        {
            var defId = -1;
            if (!SessionPool.ContainsKey(defId))
            {
                SessionPool[defId] = new SessionInfo(defId);
            }
            SessionPool[defId].JSessionId = value;
        }
        public static void SetDefaultJwtAuth(string value)
        {
            var defId = -1;
            if (!SessionPool.ContainsKey(defId))
            {
                SessionPool[defId] = new SessionInfo(defId);
            }
            SessionPool[defId].JwtAuth = value;
        }
        public static void SetDefaultOrgnizationNum(string value)
        {
            var defId = -1;
            if (!SessionPool.ContainsKey(defId))
            {
                SessionPool[defId] = new SessionInfo(defId);
            }
            SessionPool[defId].OrgnizationNum = value;
        }


        #region 调用记录

        /// <summary>
        /// Set only between StartRecord and EndReocrd; InvokeMethod adds records only while it is
        /// true.
        /// </summary>
        private static bool OpenRecord { get; set; }
        private static string RecordCaption { get; set; }
        public static DateTime? RecordStartTime { get; set; }
        private static Guid RecordId { get; set; }
        /// <summary>
        /// Static and shared by every proxy. Keyed by the method whose attribute was used, which
        /// can be the interface method rather than the one passed in.
        /// </summary>
        private static IDictionary<MethodInfo, IList<InvokeRecord>> InvokeRecords =
            new Dictionary<MethodInfo, IList<InvokeRecord>>();
        /// <summary>
        /// Begins collecting call records and logs a start line with the caption and a new id.
        /// Records are cleared only by EndReocrd, so a second StartRecord without an end keeps the
        /// earlier ones in the same report.
        /// </summary>
        public static void StartRecord(string caption)
        {
            RecordCaption = caption;
            OpenRecord = true;
            RecordStartTime = DateTime.Now;
            RecordId = Guid.NewGuid();
            var message = string.Format("Start Record!{0}_{1}", RecordCaption, RecordId);
            EdsLoggers.Error("EdsLogger", message);
            EdsLoggers.Error("WorkStationLogger", message);
        }
        /// <summary>
        /// Returns without output unless StartRecord ran. Builds one line per method with call
        /// count, summed seconds, failures and attempts; the attempt sum skips the -1 that
        /// successful calls keep. Example: one success taking 0.5 s and one failure after four
        /// attempts taking 6 s give Count 2, Seconds 6.5, Failed count 1, Retry count 4.
        /// </summary>
        public static void EndReocrd()
        {
            if (RecordStartTime == null)
            {
                return;
            }
            string overview = string.Join(Environment.NewLine,
                InvokeRecords.Select(
                    o =>
                    {
                        return
                            string.Format(
                                "name:{0}\tCount:{1}\tSeconds:{2}\tFailed count:{3}\tRetry count:{4}", o.Key.DeclaringType.Name + "." +  o.Key.Name, o.Value.Count,
                                o.Value.Sum(r => (r.EndTime - r.StartTime).TotalSeconds),
                                o.Value.Count(r => r.Failed),
                                o.Value.Where(r => r.RetryTimes >= 0).Sum(r => r.RetryTimes));
                    }));
            var endTime = DateTime.Now;
            // Placeholder 2 is wall time since StartRecord, 5 the summed time of all recorded
            // calls, 3 and 6 line breaks, and 4 the per-method lines.
            var msg = string.Format("End Record!{0}_{1} Seconds:{2}  Rest seconds:{5} {3}InvokeRecords:{6}{4}",
                RecordCaption, RecordId, (endTime - RecordStartTime.Value).TotalSeconds, Environment.NewLine,
                overview, InvokeRecords.Values.Sum(o=>o.Sum(r=>(r.EndTime-r.StartTime).TotalSeconds)),Environment.NewLine);
            // State is reset before logging so the next StartRecord begins empty.
            OpenRecord = false;
            RecordStartTime = null;
            RecordId = Guid.Empty;
            InvokeRecords.Clear();
            RecordCaption = null;
            EdsLoggers.Debug("EdsLogger", msg);
            EdsLoggers.Debug("WorkStationLogger", msg);
        }
        #endregion

        /// <summary>
        /// Finds the WebInvokeAttribute on the method, or else on the same-named method of the
        /// first interface of the declaring type that has a method of that name. From then on it
        /// uses that interface method for the request and the record. A missing attribute throws
        /// EpdSystemException before any request is made.
        /// </summary>
        protected object InvokeMethod(MethodInfo method, params object[] parameters)
        {
            var attribute = method.GetCustomAttributes(typeof(WebInvokeAttribute), true);
            if (!attribute.Any())
            {
                var baseInteface = method.DeclaringType.GetInterfaces()
                    .FirstOrDefault(o => o.GetMethod(method.Name) != null);
                if (baseInteface != null)
                {
                    var m = baseInteface.GetMethod(method.Name);
                    method = m;
                    if (m != null)
                    {
                        attribute = m.GetCustomAttributes(typeof (WebInvokeAttribute), true);
                    }
                }
            }
            WebInvokeAttribute webInvokeInfo = null;
            if (attribute.Any())
            {
                webInvokeInfo = attribute[0] as WebInvokeAttribute;
            }
            if (webInvokeInfo == null)
            {
                throw new EpdSystemException(string.Format("Method:{0} has no WebInvokeAttribute!", method.Name));
            }

            // The record is made before the first attempt, so its span includes every retry and
            // sleep. RetryTimes -1 stands for no failure, and only the failure path overwrites it.
            InvokeRecord record = null;
            if (OpenRecord)
            {
                record = new InvokeRecord();
                record.Method = method;
                record.Url = webInvokeInfo.Uri;
                if (!InvokeRecords.ContainsKey(method))
                {
                    InvokeRecords[method] = new List<InvokeRecord>();
                }
                InvokeRecords[method].Add(record);
                record.StartTime = DateTime.Now;
                record.RetryTimes = -1;
            }
            object result = null;
            bool success = false;
            System.Exception ex = null;
            int tr=0;
            // Makes up to RetryCount attempts, sleeping tr seconds before attempt tr: with the
            // default 4 that is waits of 1, 2 and 3 s. After a success the loop still runs to the
            // end, but the success check skips further calls, so tr finishes equal to RetryCount
            // either way.
            for (; tr < webInvokeInfo.RetryCount; tr++)
            {
                if (!success)
                {
                    try
                    {
                        if (tr > 0)
                        {
                            Thread.Sleep(tr * 1000);
                        }
                        result = InnerInvokeMethod(method, webInvokeInfo, record, parameters);
                        success = true;
                    }
                    catch (System.Exception e)
                    {
                        ex = e;
                        success = false;
                        EdsLoggers.Error("EdsLogger", string.Format("Invoke method {0} failed! Count:{1}{2}{3}", method, tr + 1, Environment.NewLine, e.ToString()));
                    }
                }
            }
            // When every attempt failed, the record is closed with the attempt count and the last
            // exception is thrown.
            if (!success && ex != null)
            {
                if (record != null)
                {
                    record.EndTime = DateTime.Now;
                    record.RetryTimes = tr;
                    record.Failed = true;
                }
                throw ex;
            }
            if (record != null)
            {
                record.EndTime = DateTime.Now;
                record.Failed = false;
            }
            return result;
        }

        /// <summary>
        /// Makes the request for one attempt. A new RestClient gets the current thread's session,
        /// the endpoint formed from Uri and the attribute's relative URI, the verb, and the content
        /// type, which defaults to JSON. Arguments become postData entries, and the response bytes
        /// are turned into the method's return type.
        /// </summary>
        private object InnerInvokeMethod(MethodInfo method, WebInvokeAttribute webInvokeInfo, InvokeRecord record, params object[] parameters)
        {
            var jser = new JavaScriptSerializer()
            {
                MaxJsonLength = int.MaxValue,
            };
            var client = new RestClient();
            client.Session = Session;
            client.EndPoint = Uri.TrimEnd('/') + "/" + webInvokeInfo.Uri;
            client.Method = webInvokeInfo.Method;
            if (!string.IsNullOrEmpty(webInvokeInfo.ContentType))
            {
                client.ContentType = webInvokeInfo.ContentType;
            }
            else
            {
                client.ContentType = "application/json";
            }

            var parMeters = method.GetParameters();
            if (parMeters.Length > 0)
            {
                // Each parameter adds one entry, keyed by a PathVariableAttribute that holds its
                // name and whether it is body data.
                var postData = new Dictionary<PathVariableAttribute, string>();
                for (int i = 0; i < parMeters.Length; i++)
                {
                    var parameter = parMeters[i];

                    var pathVariable = parameter.GetCustomAttributes(typeof(PathVariableAttribute), false).FirstOrDefault() as PathVariableAttribute;
                    object value = parameters != null && parameters.Length > i ? parameters[i] : null;
                    if (value != null)
                    {
                        // For a parameter marked with PathVariableAttribute, a copy of the
                        // attribute gets the parameter's name when it has none. Only DateTime
                        // values with a pattern are put into the endpoint: with Name day and
                        // pattern yyyyMMdd, {day} becomes the eight-digit date, and the same text
                        // is also sent in postData. Other values go only into postData, in the
                        // invariant culture.
                        if (pathVariable != null)
                        {
                            pathVariable = new PathVariableAttribute
                            {
                                IsBody = pathVariable.IsBody,
                                Name = pathVariable.Name,
                                Patten = pathVariable.Patten,
                            };
                            var name = !string.IsNullOrEmpty(pathVariable.Name) ? pathVariable.Name : parameter.Name;
                            pathVariable.Name = name;
                            if (!string.IsNullOrEmpty(pathVariable.Patten))
                            {
                                if (value is DateTime)
                                {
                                    client.EndPoint = client.EndPoint.Replace("{" + name + "}", ((DateTime)value).ToString(pathVariable.Patten));
                                    postData[pathVariable] = ((DateTime)value).ToString(pathVariable.Patten);
                                }
                                else
                                {
                                    postData[pathVariable] = Convert.ToString(value, CultureInfo.InvariantCulture);
                                }
                            }
                            else
                            {
                                postData[pathVariable] = Convert.ToString(value, CultureInfo.InvariantCulture);
                            }
                        }
                        else if (parameter.ParameterType == typeof(string))
                        {
                            // Unmarked strings are body entries sent as they are, without JSON
                            // quoting.
                            postData[new PathVariableAttribute() { Name = parameter.Name, IsBody = true }] = value as string;
                        }
                        else if (parameter.ParameterType.IsValueType)
                        {
                            // Value types are written in the invariant culture, so a decimal keeps
                            // its point whatever the machine's culture.
                            postData[new PathVariableAttribute() { Name = parameter.Name, IsBody = true }] = Convert.ToString(value, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Other unmarked objects are sent as JSON through SerializeCustom, so
                            // dates, byte arrays and points use the custom converters.
                            postData[new PathVariableAttribute() { Name = parameter.Name, IsBody = true }] = jser.SerializeCustom(value);
                        }
                    }
                    else
                    {
                        // A null argument still adds its entry, with a null value, under the same
                        // naming rules as a non-null one.
                        if (pathVariable != null)
                        {
                            pathVariable = new PathVariableAttribute()
                            {
                                IsBody = pathVariable.IsBody,
                                Name = pathVariable.Name,
                                Patten = pathVariable.Patten
                            };
                            var name = !string.IsNullOrEmpty(pathVariable.Name) ? pathVariable.Name : parameter.Name;
                            pathVariable.Name = name;
                            postData[pathVariable] = null;
                        }
                        else
                        {
                            postData[new PathVariableAttribute() { Name = parameter.Name, IsBody = true }] = null;
                        }
                    }
                }
                // PostData is set only when the method takes parameters.
                client.PostData = postData;
            }
            try
            {
                // A successful call also counts as activity, delaying the next heartbeat.
                var rs = client.MakeRequest();
                lastInovkeTime = DateTime.Now;

                // After a request whose endpoint ends in login, in any letter case, the client's
                // session is stored for this thread and as the default. It replaces any earlier
                // default, so other threads and the keepalive loop use it.
                if (client.EndPoint.ToLower().EndsWith("login"))
                {
                    var threadId = Thread.CurrentThread.ManagedThreadId;
                    SessionPool[threadId] = client.Session;
                    SessionPool[-1] = client.Session;
                }

                if (method.ReturnType == typeof(void))
                {
                    return null;
                }
                // A byte[] result that arrives as a quoted JSON string is Base64 text: the quotes
                // are cut off and the rest decoded, so a body of quote, AQI=, quote yields bytes 1
                // and 2. Unquoted bodies are returned raw, and an empty body gives null.
                if (method.ReturnType == typeof(byte[]))
                {
                    if (rs != null && rs.Any())
                    {
                        if (rs.First() == '"' && rs.Last() == '"')
                        {
                            var bs = new byte[rs.Length - 2];
                            Array.Copy(rs, 1, bs, 0, bs.Length);
                            rs = Convert.FromBase64String(System.Text.Encoding.UTF8.GetString(bs));
                        }
                        return rs;
                    }
                    return null;
                }
                if (rs != null && rs.Any())
                {
                    string s = System.Text.Encoding.UTF8.GetString(rs);
                    // Only the outer quotes and the escapes for quote and backslash are undone;
                    // other JSON escapes stay in the text.
                    if (method.ReturnType == typeof(string))
                    {
                        s = s.Trim('"');
                        s = s.Replace("\\\"", "\"");
                        s = s.Replace("\\\\", "\\");
                        return s;
                    }
                    // Text that does not parse gives Guid.Empty rather than an exception.
                    if (method.ReturnType == typeof(Guid))
                    {
                        s = s.Trim('"');
                        Guid guid = Guid.Empty;
                        Guid.TryParse(s, out guid);
                        return guid;
                    }
                    // Any other type is deserialized with the custom converters. A failure is
                    // wrapped with the endpoint and raw body, and that EpdSystemException is
                    // wrapped again by the handler below.
                    try
                    {
                        return jser.DeserializeCustom(s, method.ReturnType);
                    }
                    catch (System.Exception ex)
                    {
                        throw new EpdSystemException(
                            "调用服务方法失败!(返回值反序列化失败)Url:" + client.EndPoint + Environment.NewLine + s + Environment.NewLine + ex.Message,
                            ex);
                    }
                }
                // An empty body gives null for every return type not handled above.
                return null;
            }
            catch (EpdSystemException ex)
            {
                // A session timeout stops the keepalive loop and raises the offline event. If that
                // returns true, the loop restarts and InvokeMethod runs the whole call again, with
                // its own retries, and that result is returned. Otherwise the error is wrapped,
                // and InvokeMethod's retry loop treats it like any other failure.
                if (ex.Message.StartsWith("Session time out!"))
                {
                    Stop();
                    if (ExcelEventBus.OnOffline())
                    {
                        lastInovkeTime = DateTime.Now;
                        heartStopCount = 0;
                        Start();
                        return InvokeMethod(method, parameters);
                    }
                }
                throw new EpdSystemException("REST服务内部异常!Url:" + client.EndPoint + Environment.NewLine + ex.Message, ex);
            }
            catch (System.Exception ex)
            {
                // Every other failure is wrapped in EpdSystemException with the endpoint.
                throw new EpdSystemException("调用服务方法失败!Url:" + client.EndPoint + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
                // Replaces the attribute's relative URI in the record with the full endpoint of
                // this attempt, including any substituted path values.
                if (record != null)
                {
                    record.Url = client.EndPoint;
                }
            }
        }
    }
}
