/*
 * Holds one call's method, final URL, start and end times, attempt count on failure and failure
 * flag while recording is on.
 */
using System;
using System.Reflection;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public class InvokeRecord
    {
        public MethodInfo Method { get; set; }
        public string Url { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int RetryTimes { get; set; }
        public bool Failed { get; set; }
    }
}
