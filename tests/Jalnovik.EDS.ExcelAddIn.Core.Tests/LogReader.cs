/*
 * Gives tests the events log4net kept in its "Memory" appender since this reader was made,
 * filtered by logger name, each as the level followed by the rendered text.
 */
using System.Collections.Generic;
using System.Linq;
using AdmiralSoft.Library.Logger;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    /// <summary>
    /// Reads what reached log4net's memory appender (App.config) since this reader was made.
    /// </summary>
    public class LogReader
    {
        /// <summary>
        /// One appender is shared by every reader, so a newer reader's Clear also empties what
        /// older readers would see.
        /// </summary>
        private readonly MemoryAppender appender;

        public LogReader()
        {
            LoggerFactory.Create("LogReader");
            // The casts assume the repository is a Hierarchy whose root has a MemoryAppender named
            // "Memory". If either does not hold, the constructor throws.
            appender = (MemoryAppender)((Hierarchy)LogManager.GetRepository(typeof(LogReader).Assembly)).Root.GetAppender("Memory");
            appender.Clear();
        }

        public IList<string> Messages(string loggerName)
        {
            // Each line is the level, a space and the message, for example "ERROR e".
            return appender.GetEvents().Where(o => o.LoggerName == loggerName).Select(o => o.Level + " " + o.RenderedMessage).ToList();
        }
    }
}
