/*
 * Lets library code reach handlers that other code subscribes: callers use the Invoke and On
 * methods, and the subscribed handler supplies the answer. With no subscriber these return an
 * empty dictionary, false or null. When several handlers subscribe to a Func event, only the last
 * one's return value comes back.
 */
using System;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    /// <summary>
    /// 提供从非插件域类库调用插件域代码的机制。
    /// </summary>
    public static class ExcelEventBus
    {
         
        public static event Func<object, EventHandler,object> RunFormalTask;
         
        public static event Func<Dictionary<string,string>> GetCurrentInputParameters;
         
        public static Dictionary<string,string> InvokeGetCurrentInputParameters()
        {
            // With no subscriber, or one returning null, callers get a new empty dictionary, never
            // null.
            return GetCurrentInputParameters?.Invoke()??new Dictionary<string, string>();
        }
        
        public static event Func<bool> DocumentSaved;
        
        public static bool InvokeDocumentSaved()
        {
            return DocumentSaved?.Invoke()??false;
        }
        
        public static event Func<byte[]> GetCurrentExcelFileBuf;
        
        public static byte[] InvokeGetCurrentExcelFileBuf()
        {
            return GetCurrentExcelFileBuf?.Invoke();
        }
         
        public static event Action InitializeCacheHandler;
         
        public static void OnInitializeCacheHandler()
        {
            InitializeCacheHandler?.Invoke();
        }

        public static event Func<bool>  Offline;
         
        public static bool OnOffline()
        {
            return Offline?.Invoke()??false;
        }
         
        public static object OnRunFormalTask(object arg, EventHandler messageHandler)
        {
            // Without a subscriber, null is returned and messageHandler is never used.
            if (RunFormalTask == null) return null;
            return   RunFormalTask(arg, messageHandler);
        }
    }
}
