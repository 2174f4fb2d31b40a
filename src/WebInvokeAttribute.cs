/*
 * Attributes that map proxy interfaces and methods to REST calls. RestServiceAttribute on an
 * interface gives a path under BaseUri, and WebInvokeAttribute on each method gives its relative
 * URI, verb, content type and attempt count. PathVariableAttribute gives a parameter's name and
 * date format.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    [AttributeUsage(AttributeTargets.Method)]
    public class WebInvokeAttribute : Attribute
    {
        private int _retryCount;

        public WebInvokeAttribute(string uri, HttpVerb method)
        {
            Uri = uri;
            Method = method;
            _retryCount = 4;
        }

        public string Uri { get; set; }
        public string ContentType { get; set; }
        public HttpVerb Method { get; set; }

        /// <summary>
        /// Total attempts, 4 by default; values below 1 become 1, so at least one request is made.
        /// </summary>
        public int RetryCount
        {
            get { return _retryCount; }
            set { _retryCount = value < 1 ? 1 : value; }
        }
    }


    [AttributeUsage(AttributeTargets.Parameter)]
    public class PathVariableAttribute : Attribute
    {
        public PathVariableAttribute()
        {
            IsBody = false;
        }
        public string Name { get; set; }
        public string Patten { get; set; }
        public bool IsBody { get; set; }
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class RestServiceAttribute : Attribute
    {
        public RestServiceAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
