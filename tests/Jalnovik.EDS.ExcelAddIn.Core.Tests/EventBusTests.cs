/*
 * ExcelEventBus exposes static events whose Invoke and On methods pass the call to a subscriber
 * and hand back its answer. With no subscriber they return a fixed default instead. The first test
 * pins those defaults. The second subscribes one handler per event, checks each answer passes
 * through unchanged, and unsubscribes in finally so the static events carry nothing into later
 * tests.
 */
using System;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class EventBusTests
    {
        [Fact]
        public void InvokersReturnTheDefaultsWithoutASubscriber()
        {
            // With no subscriber the inputs come back as an empty dictionary, not null, and the
            // cache initialiser does nothing. Saved and offline return false, and the buffer and
            // task result return null.
            Assert.Empty(ExcelEventBus.InvokeGetCurrentInputParameters());
            Assert.False(ExcelEventBus.InvokeDocumentSaved());
            Assert.Null(ExcelEventBus.InvokeGetCurrentExcelFileBuf());
            ExcelEventBus.OnInitializeCacheHandler();
            Assert.False(ExcelEventBus.OnOffline());
            Assert.Null(ExcelEventBus.OnRunFormalTask("task", null));
        }

        [Fact]
        public void InvokersReturnTheSubscribersAnswer()
        {
            var inputs = new Dictionary<string, string> { { "a", "1" } };
            var buf = new byte[] { 1 };
            int initialized = 0;
            EventHandler messages = (s, e) => { };
            Func<Dictionary<string, string>> getInputs = () => inputs;
            Func<bool> saved = () => true;
            Func<byte[]> getBuf = () => buf;
            Action init = () => initialized++;
            Func<bool> offline = () => true;
            // The task handler answers only when it receives the same EventHandler the test
            // passes. This shows OnRunFormalTask forwards both its argument and its handler,
            // turning "task" into "task done".
            Func<object, EventHandler, object> task = (arg, handler) => handler == messages ? arg + " done" : null;
            ExcelEventBus.GetCurrentInputParameters += getInputs;
            ExcelEventBus.DocumentSaved += saved;
            ExcelEventBus.GetCurrentExcelFileBuf += getBuf;
            ExcelEventBus.InitializeCacheHandler += init;
            ExcelEventBus.Offline += offline;
            ExcelEventBus.RunFormalTask += task;
            try
            {
                // Assert.Same shows the dictionary and the buffer come back as the subscriber's
                // own instances.
                Assert.Same(inputs, ExcelEventBus.InvokeGetCurrentInputParameters());
                Assert.True(ExcelEventBus.InvokeDocumentSaved());
                Assert.Same(buf, ExcelEventBus.InvokeGetCurrentExcelFileBuf());
                ExcelEventBus.OnInitializeCacheHandler();
                // initialized counts calls, so 1 means the subscriber ran exactly once.
                Assert.Equal(1, initialized);
                Assert.True(ExcelEventBus.OnOffline());
                Assert.Equal("task done", ExcelEventBus.OnRunFormalTask("task", messages));
            }
            finally
            {
                // Removal uses the same delegate instances that were added. Otherwise the static
                // events would keep them, and the defaults test would see their answers.
                ExcelEventBus.GetCurrentInputParameters -= getInputs;
                ExcelEventBus.DocumentSaved -= saved;
                ExcelEventBus.GetCurrentExcelFileBuf -= getBuf;
                ExcelEventBus.InitializeCacheHandler -= init;
                ExcelEventBus.Offline -= offline;
                ExcelEventBus.RunFormalTask -= task;
            }
        }
    }
}
