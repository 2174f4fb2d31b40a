/*
 * This machine's fingerprint: the machine name and the physical addresses of its network adapters,
 * hashed to hex. The licence is bound to it.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class FingerPrint
    {
        private static string fingerPrint;

        /// <summary>
        /// 本机指纹
        /// </summary>
        public static string Value()
        {
            if (fingerPrint == null)
            {
                var macs = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(o => o.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(o => o.GetPhysicalAddress().ToString())
                    .Where(o => !string.IsNullOrEmpty(o) && o.Trim('0').Length > 0)
                    .Distinct()
                    .OrderBy(o => o, StringComparer.Ordinal);
                fingerPrint = (Environment.MachineName + "|" + string.Join("|", macs)).Md5();
            }
            return fingerPrint;
        }
    }
}
