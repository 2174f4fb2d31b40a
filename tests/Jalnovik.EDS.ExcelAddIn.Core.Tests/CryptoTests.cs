/*
 * Checks that the Md5 and Sha1 string extensions give uppercase hex, and that AES text decrypts
 * only with its own key. Licence checks must refuse a made-up key, a key for another machine, a
 * missing file and the no-path overload.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void HashesAndAes()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".Md5());
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", "abc".Sha1());

            var cipher = EncryptHelper.AESEncrypt("key-1", "秘密 text");
            Assert.NotEqual("秘密 text", cipher);
            Assert.Equal("秘密 text", EncryptHelper.AESDecrypt("key-1", cipher));
            // A wrong key is expected to throw CryptographicException rather than return other
            // text.
            Assert.Throws<CryptographicException>(() => EncryptHelper.AESDecrypt("key-2", cipher));
        }

        [Fact]
        public void LicenceIsRefusedWithoutAValidKeyForThisMachine()
        {
            Assert.Equal(FingerPrint.Value(), FingerPrint.Value());
            Assert.False(EncryptHelper.LegalLicense("made-up licence".Sha1()));

            // The test file holds the key's length as four BitConverter bytes at 624, with the
            // reversed key bytes right after it at 628.
            var license = Encoding.ASCII.GetBytes("someone else's machine".Sha1());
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
                // On refusal the message is expected to name this machine's fingerprint.
                Assert.Contains(FingerPrint.Value(), msg);
                Assert.False(Decryption.Verification(path + ".missing", ref msg));
                Assert.False(Decryption.Verification(ref msg));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
