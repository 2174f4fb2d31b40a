using System;
using System.IO;
using System.Web.Script.Serialization;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class BuildGapTests
    {
        [Fact]
        public void SerializeCustomWritesDatesAsTextAndBytesAsBase64()
        {
            var json = new JavaScriptSerializer().SerializeCustom(new { D = new DateTime(2021, 3, 5, 14, 30, 0), B = new byte[] { 1, 2 } });

            Assert.Equal("{\"D\":\"2021-03-05\",\"B\":{\"Base64String\":\"AQI=\"}}", json);
        }

        [Fact]
        public void GetObjectByIdReturnsOneInstancePerIdFromTheConfigFile()
        {
            var first = ObjectUtil.GetObjectById("queryCriteria");

            Assert.IsType<QueryCriteria>(first);
            Assert.Same(first, ObjectUtil.GetObjectById("queryCriteria"));
            Assert.ThrowsAny<System.Exception>(() => ObjectUtil.GetObjectById("noSuchObject"));
        }

        [Fact]
        public void VerificationRefusesALicenceThatIsNotThisMachines()
        {
            var license = System.Text.Encoding.ASCII.GetBytes(("someone else's machine").Sha1());
            Array.Reverse(license);
            var file = new byte[1024];
            BitConverter.GetBytes(license.Length).CopyTo(file, 624);
            license.CopyTo(file, 628);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, file);
            string msg = null;
            try
            {
                Assert.False(Decryption.Verification(path, ref msg));
                Assert.Contains(FingerPrint.Value(), msg);
                Assert.False(Decryption.Verification(path + ".missing", ref msg));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
