/*
 * Builds a QueryCriteria from three query items and prints its query text and named parameters,
 * then logs in through OrderService and posts the criteria to an echo path, printing what the
 * server reports it received. OrderService implements IOrderService by passing each method's own
 * MethodInfo and its arguments to the inherited InvokeMethod, then casting the object it returns.
 * RestClientPoxy.BaseUri and the default session are set before the service is created. Once
 * EdsLoggers.Start has run, both exit paths call End.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem;

namespace Example
{
    /// <summary>
    /// 服务器回显的请求
    /// </summary>
    public class EchoResult
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Body { get; set; }
        public string UserId { get; set; }
    }

    [RestService("api")]
    public interface IOrderService
    {
        [WebInvoke("login", HttpVerb.POST, RetryCount = 1)]
        string Login(string userName, string password);

        [WebInvoke("echo/orders/{customer}", HttpVerb.POST)]
        EchoResult FindOrders([PathVariable(Name = "customer")] string customer, QueryCriteria criteria);
    }

    public class OrderService : RestClientPoxy, IOrderService
    {
        public string Login(string userName, string password)
        {
            // The arguments go in parameter order, and the object InvokeMethod returns is cast to
            // string, so any other type throws InvalidCastException.
            return (string)InvokeMethod((MethodInfo)MethodBase.GetCurrentMethod(), userName, password);
        }

        public EchoResult FindOrders(string customer, QueryCriteria criteria)
        {
            return (EchoResult)InvokeMethod((MethodInfo)MethodBase.GetCurrentMethod(), customer, criteria);
        }
    }

    public static class Program
    {
        // 用法: Example.exe 服务器地址 用户名 密码
        public static int Main(string[] args)
        {
            // This return of 2 comes before EdsLoggers.Start, so no End call is needed on this
            // path.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example.exe BASE_URL USER PASSWORD");
                return 2;
            }
            // 加载窗口不在线程池线程上留下 WinForms 的同步上下文
            WindowsFormsSynchronizationContext.AutoInstall = false;
            RestClientPoxy.BaseUri = args[0];
            EdsLoggers.Start("EdsLogger", "Example");

            // 窗体上的查询项变成查询条件
            var name = new StringQueryItem("customer.name", "like");
            name.setValue("Tanaka");
            var quantity = new IntegerQueryItem("quantity", "between");
            // With both bounds set the item gives a between condition with two parameters; the
            // tests show one bound alone turning into >= or <=.
            quantity.setValueLo(10);
            quantity.setValueHi(99);
            var since = new DateQueryItem("orderDate", "ge");
            since.setValue(new DateTime(2026, 1, 1));
            var criteria = new QueryCriteria(name.GetCriterion(), quantity.GetCriterion(), since.GetCriterion())
                .AddOrder(Order.desc("orderDate"));
            Console.WriteLine("SQL: " + criteria.ToQueryString(true, false));
            foreach (var parameter in criteria.GetNamedParametersMap())
            {
                Console.WriteLine("  @{0} = {1}", parameter.Key, parameter.Value);
            }

            RestClientPoxy.SetDefaultSession(new SessionInfo(-1));
            using (var service = new OrderService())
            {
                // 会话超时时重新登录
                ExcelEventBus.Offline += () => { service.Login(args[1], args[2]); return true; };
                try
                {
                    service.Login(args[1], args[2]);
                    // EndLoading sits in a finally so the loading window closes even when
                    // FindOrders throws, before the exception reaches the outer catch.
                    FrmLoading.StartLoading();
                    EchoResult echo;
                    try
                    {
                        echo = service.FindOrders("C001", criteria);
                    }
                    finally
                    {
                        FrmLoading.EndLoading();
                    }
                    Console.WriteLine("Server received {0} {1} for user {2}:", echo.Method, echo.Path, echo.UserId);
                    Console.WriteLine("  " + echo.Body);
                }
                catch (System.Exception ex)
                {
                    // A failure in Login or FindOrders lands here and returns 1 after ending the
                    // logger; the using block still disposes the service on the way out.
                    Console.Error.WriteLine("Error: " + ex.Message);
                    EdsLoggers.End("EdsLogger", "Example");
                    return 1;
                }
            }
            EdsLoggers.End("EdsLogger", "Example");
            return 0;
        }
    }
}
