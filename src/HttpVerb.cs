/*
 * The four HTTP request methods, named as they are sent.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public enum HttpVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
