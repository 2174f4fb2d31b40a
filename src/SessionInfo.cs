/*
 * Holds the session ids, authentication and user values that a RestClient request is given;
 * RestClientPoxy keeps instances per thread, with -1 for the default.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    [Serializable]
    public class SessionInfo
    {
        /// <summary>
        /// ThreadId only records the key given at creation; the pool files entries by the current
        /// thread.
        /// </summary>
        public SessionInfo(int threadId)
        {
            ThreadId = threadId;
        }

        public int ThreadId { get; set; }
        public string OrgnizationNum { get; set; }
        public string SessionId { get; set; }
        public string JSessionId { get; set; }
        public string JwtAuth { get; set; }
        public string Salt { get; set; }
        public string Code { get; set; }
        public string AppId { get; set; }
        public string UserId { get; set; }
        public string Language { get; set; }
        public string AccessType { get; set; }
        public string AccessCode { get; set; }
    }
}
