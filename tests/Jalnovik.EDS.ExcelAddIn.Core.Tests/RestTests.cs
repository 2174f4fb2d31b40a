/*
 * Runs RestClient and the RestClientPoxy base class against a local AppServer that ServerFixture
 * starts on a free loopback port, plus one test against a bare HttpListener. The tests cover login
 * cookies, body handling per verb, errors raised as EpdSystemException, and proxy calls described
 * by interface attributes. They also cover logging in again through ExcelEventBus.Offline, retries
 * with call records, per-thread sessions and the keep-alive thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using RestServer;
using Xunit;

// 会话池, ExcelEventBus 和日志都是静态的: 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    /// <summary>
    /// Mirrors the server's echo reply: how the request arrived, plus the user its session belongs
    /// to.
    /// </summary>
    public class EchoResult
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// These attributes give the base path "api" and, for each method, its route, verb and
    /// RetryCount. The proxy reads them from the MethodInfo the calling method passes.
    /// </summary>
    [RestService("api")]
    public interface IEchoService
    {
        [WebInvoke("login", HttpVerb.POST)]
        string Login(string userName, string password);

        /// <summary>
        /// name fills the {name} placeholder, and the criteria object is sent as a JSON body.
        /// </summary>
        [WebInvoke("echo/{name}", HttpVerb.POST, RetryCount = 1)]
        EchoResult Echo([PathVariable(Name = "name")] string name, QueryCriteria criteria);

        [WebInvoke("missing", HttpVerb.GET, RetryCount = 2)]
        string Missing();
    }

    /// <summary>
    /// Each method passes its own MethodInfo and arguments to InvokeMethod and casts the result.
    /// The interface attributes on that method decide the request.
    /// </summary>
    public class EchoServiceProxy : RestClientPoxy, IEchoService
    {
        public string Login(string userName, string password)
        {
            return (string)InvokeMethod((MethodInfo)MethodBase.GetCurrentMethod(), userName, password);
        }

        public EchoResult Echo(string name, QueryCriteria criteria)
        {
            return (EchoResult)InvokeMethod((MethodInfo)MethodBase.GetCurrentMethod(), name, criteria);
        }

        public string Missing()
        {
            return (string)InvokeMethod((MethodInfo)MethodBase.GetCurrentMethod());
        }
    }

    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            // Binding to port 0 makes the system choose a free port, which is read and released so
            // AppServer can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new AppServer(port);
            Server.Start();
            // BaseUri is static, so every proxy in this run targets this server.
            RestClientPoxy.BaseUri = Server.Prefix;
        }

        public AppServer Server { get; private set; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class RestTests : IClassFixture<ServerFixture>
    {
        private readonly string api;

        public RestTests(ServerFixture fixture)
        {
            // api matches the service's base path, for tests that call RestClient directly.
            api = fixture.Server.Prefix + "api/";
            // xUnit constructs the class once per test, so each test starts with a default session
            // whose thread id is -1.
            RestClientPoxy.SetDefaultSession(new SessionInfo(-1));
        }

        /// <summary>
        /// IsBody marks the value as body data rather than a path placeholder.
        /// </summary>
        private static PathVariableAttribute Body(string name)
        {
            return new PathVariableAttribute { Name = name, IsBody = true };
        }

        private static EchoResult Read(byte[] response)
        {
            return new JavaScriptSerializer().Deserialize<EchoResult>(Encoding.UTF8.GetString(response));
        }

        /// <summary>
        /// The credentials go as body values. RestClient fills the session from the response
        /// cookies, so the session, not the response, is what callers need.
        /// </summary>
        private SessionInfo Login()
        {
            var session = new SessionInfo(1);
            new RestClient(session)
            {
                EndPoint = api + "login",
                Method = HttpVerb.POST,
                PostData = new Dictionary<PathVariableAttribute, string> { { Body("userName"), "alice" }, { Body("password"), "secret" } }
            }.MakeRequest();
            return session;
        }

        [Fact]
        public void RestClientLogsInAndPostsWithTheSession()
        {
            var session = Login();
            Assert.Equal("alice", session.UserId);
            Assert.NotNull(session.SessionId);
            Assert.NotNull(session.JwtAuth);
            Assert.NotNull(session.JSessionId);

            // "a&b" arrives in the path as /api/echo/a&b, while the two body values are
            // form-encoded as "x=1&y=2".
            var echo = Read(new RestClient(session)
            {
                EndPoint = api + "echo/{name}",
                Method = HttpVerb.POST,
                PostData = new Dictionary<PathVariableAttribute, string>
                {
                    { new PathVariableAttribute { Name = "name" }, "a&b" }, { Body("x"), "1" }, { Body("y"), "2" }
                }
            }.MakeRequest());
            Assert.Equal("POST", echo.Method);
            Assert.Equal("/api/echo/a&b", echo.Path);
            Assert.Equal("x=1&y=2", echo.Body);
            // UserId shows the session from Login went with this request.
            Assert.Equal("alice", echo.UserId);
        }

        [Fact]
        public void LoginReadsCookiesThatFollowASpace()
        {
            // Uses the same free-port probe as the fixture, for a listener that scripts two
            // responses.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // 服务器把 JwtAuth 和 JSESSIONID 放在 "; " 之后
                var server = System.Threading.Tasks.Task.Run(() =>
                {
                    // The login response sets SESSION and JwtAuth in one header and redirects with
                    // 302. The client follows it, and the sso response adds JSESSIONID.
                    var login = listener.GetContext().Response;
                    login.Headers.Add("Set-Cookie", "SESSION=s1; JwtAuth=j1; Path=/");
                    login.RedirectLocation = prefix + "sso";
                    login.StatusCode = 302;
                    login.Close();
                    var sso = listener.GetContext().Response;
                    sso.Headers.Add("Set-Cookie", "SESSION=s1; JSESSIONID=js1; Path=/");
                    sso.Close();
                });
                var session = new SessionInfo(1);
                new RestClient(session) { EndPoint = prefix + "login", Method = HttpVerb.POST }.MakeRequest();
                // Waiting ensures the listener sent both responses before the session is checked.
                server.Wait();

                // Each cookie is found even when it follows "; " in the header, not only when it
                // comes first.
                Assert.Equal("s1", session.SessionId);
                Assert.Equal("j1", session.JwtAuth);
                Assert.Equal("js1", session.JSessionId);
            }
        }

        [Fact]
        public void RestClientBodiesVerbsAndErrors()
        {
            var session = Login();

            // 单个 body 原样发送; PostBuf 优先于 PostData
            var raw = Read(new RestClient(session)
            {
                EndPoint = api + "echo/raw", Method = HttpVerb.POST,
                PostData = new Dictionary<PathVariableAttribute, string> { { Body("json"), "{\"k\":1}" } }
            }.MakeRequest());
            // A single body value is sent as raw text rather than as name=value.
            Assert.Equal("{\"k\":1}", raw.Body);
            var buf = Read(new RestClient(session)
            {
                EndPoint = api + "echo/buf", Method = HttpVerb.POST, PostBuf = Encoding.UTF8.GetBytes("bytes"),
                PostData = new Dictionary<PathVariableAttribute, string> { { Body("json"), "ignored" } }
            }.MakeRequest());
            // When PostBuf is set its bytes are sent, and the body dictionary is ignored.
            Assert.Equal("bytes", buf.Body);

            // PUT 填充占位符, 删除用过的项, 不发送 body
            var putData = new Dictionary<PathVariableAttribute, string> { { Body("id"), "7" }, { Body("rest"), "kept" } };
            // "7" fills {id}, and the request carries no body, so "rest" is not sent.
            var put = Read(new RestClient(session) { EndPoint = api + "echo/{id}", Method = HttpVerb.PUT, PostData = putData }.MakeRequest());
            Assert.Equal("PUT", put.Method);
            Assert.Equal("/api/echo/7", put.Path);
            Assert.Equal("", put.Body);
            // The caller's dictionary loses the entries used for placeholders, so it cannot fill
            // the same URL a second time.
            Assert.Equal(new[] { "rest" }, putData.Keys.Select(o => o.Name));

            // 404 带着服务器的回复; 会话无效时重定向到 loginTimeOut
            var notFound = Assert.Throws<EpdSystemException>(() => new RestClient(session) { EndPoint = api + "nothing" }.MakeRequest());
            // A 404 becomes EpdSystemException whose message carries the server's reply.
            Assert.Contains("No such path: /api/nothing", notFound.Message);
            // An unknown SessionId makes the server redirect to loginTimeOut, which the client
            // reports as a timeout ending with that URL.
            var stale = new SessionInfo(2) { SessionId = "unknown" };
            var timeout = Assert.Throws<EpdSystemException>(() => new RestClient(stale) { EndPoint = api + "echo/x" }.MakeRequest());
            Assert.StartsWith("Session time out!", timeout.Message);
            Assert.EndsWith("/loginTimeOut", timeout.Message);
        }

        [Fact]
        public void ProxyCallsTheServiceThroughItsInterface()
        {
            using (var proxy = new EchoServiceProxy())
            {
                proxy.Login("alice", "secret");
                // The criteria holds one equality condition and an ascending order, both on name.
                var criteria = new QueryCriteria(QueryUtils.Eq("name", "bob")).AddOrder(Order.asc("name"));

                var echo = proxy.Echo("a b", criteria);

                // Through the proxy the space becomes "+" in the path, and the body goes as
                // application/json.
                Assert.Equal("/api/echo/a+b", echo.Path);
                Assert.Equal("application/json", echo.ContentType);
                Assert.Equal("alice", echo.UserId);
                // The body is exactly SerializeCustom's output. It carries an "@type" member
                // naming the criteria class, with no _JavaType member.
                Assert.Equal(new JavaScriptSerializer().SerializeCustom(criteria), echo.Body);
                Assert.Contains("\"@type\":\"com.neuxa.springbreeze.core.criterion.QueryCriteria\"", echo.Body);
                Assert.DoesNotContain("_JavaType", echo.Body);
            }
        }

        [Fact]
        public void ProxyLogsInAgainRetriesRecordsAndKeepsAlive()
        {
            using (var proxy = new EchoServiceProxy())
            {
                proxy.Login("alice", "secret");
                // HeartBeat is private, so reflection calls it. true means the server still knows
                // the session.
                var heartBeat = typeof(RestClientPoxy).GetMethod("HeartBeat", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.True((bool)heartBeat.Invoke(proxy, null));

                // 会话结束后, Offline 重新登录, 调用再做一次
                new RestClient(RestClientPoxy.Session) { EndPoint = api + "signout" }.MakeRequest();
                Assert.False((bool)heartBeat.Invoke(proxy, null));
                int offline = 0;
                // The subscriber logs in again and returns true. The proxy then repeats the failed
                // Echo once, so offline ends at 1.
                Func<bool> relogin = () => { offline++; proxy.Login("alice", "secret"); return true; };
                ExcelEventBus.Offline += relogin;
                try
                {
                    Assert.Equal("alice", proxy.Echo("again", null).UserId);
                }
                finally
                {
                    ExcelEventBus.Offline -= relogin;
                }
                Assert.Equal(1, offline);

                // 失败的调用重试 RetryCount 次, 调用记录里有这次失败
                var log = new LogReader();
                RestClientPoxy.StartRecord("retry");
                Assert.Throws<EpdSystemException>(() => proxy.Missing());
                RestClientPoxy.EndReocrd();
                // The record shows one call to Missing, one failure and two retries, matching its
                // RetryCount of 2.
                Assert.Contains(log.Messages("EdsLogger"), o => o.Contains("IEchoService.Missing\tCount:1\t") && o.Contains("Failed count:1\tRetry count:2"));
            }
        }

        [Fact]
        public void SessionsSetOnManyThreadsAtOnceAreEachKept()
        {
            // Eight threads wait on the barrier and start together. Each then starts and joins
            // 1500 short threads, 12,000 in all, and each short thread sets and reads back its own
            // session.
            int lost = 0;
            var start = new System.Threading.Barrier(8);
            var threads = Enumerable.Range(0, 8).Select(n => new System.Threading.Thread(() =>
            {
                start.SignalAndWait();
                for (int i = 0; i < 1500; i++)
                {
                    var thread = new System.Threading.Thread(() =>
                    {
                        try
                        {
                            var session = new SessionInfo(System.Threading.Thread.CurrentThread.ManagedThreadId);
                            RestClientPoxy.Session = session;
                            // A session read back that differs from the one just set, or any
                            // exception, counts as lost. The static Session must therefore hold a
                            // separate value per thread under heavy thread turnover.
                            if (RestClientPoxy.Session != session)
                            {
                                System.Threading.Interlocked.Increment(ref lost);
                            }
                        }
                        catch (System.Exception)
                        {
                            System.Threading.Interlocked.Increment(ref lost);
                        }
                    });
                    thread.Start();
                    thread.Join();
                }
            })).ToList();
            threads.ForEach(o => o.Start());
            threads.ForEach(o => o.Join());

            Assert.Equal(0, lost);
        }

        [Fact]
        public void ProxyRunsItsKeepAliveThreadUntilDisposed()
        {
            var proxy = new EchoServiceProxy();
            // keepAliveThread is private, so reflection reads it. The thread must be a running
            // background thread that ends within five seconds of Dispose.
            var thread = (System.Threading.Thread)typeof(RestClientPoxy).GetField("keepAliveThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(proxy);

            Assert.True(thread.IsAlive);
            Assert.True(thread.IsBackground);
            proxy.Dispose();
            Assert.True(thread.Join(5000));
        }
    }
}
