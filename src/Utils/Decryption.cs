/*
 * Checks a license block stored at a fixed position inside a DLL in the application folder. When
 * the block carries a validity window, the check enforces it and writes the current time back into
 * the file. The parameterless overload only builds the path and delegates to the file overload,
 * which returns false with a message in errMsg on failure. From offset 624 onward the layout is: a
 * 4-byte length, that many reversed ASCII license bytes, a 13-byte marker, two 8-byte dates, a
 * second 13-byte marker and an 8-byte last-run date.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    /// <summary>
    /// 验证解密
    /// </summary>
    public static class Decryption
    {
          
        public static bool Verification(ref string errMsg)
        {
            errMsg = "";
            // errMsg is cleared first so a successful check leaves it empty; the path is the base
            // directory, with any trailing backslash trimmed, plus the fixed DLL name.
            if (!Verification(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\Velririx.EDS.Core.dll", ref errMsg))
                return false;
            return true;
        }

        public static bool Verification(string fileName, ref string errMsg)
        {
            if (File.Exists(fileName))
            {
                // The whole file is read into memory so the same buffer can be patched and written
                // back at the end; a file shorter than the fields being read makes BitConverter or
                // Array.Copy throw, and nothing here catches it.
                byte[] coreByte = File.ReadAllBytes(fileName);

                int offset = 624;//初始偏移量

                int strLen = BitConverter.ToInt32(coreByte, offset);
                byte[] str = new byte[strLen];
                offset += 4;
                Array.Copy(coreByte, offset, str, 0, strLen);//原始字符串
                offset += strLen;

                // The bytes are stored reversed. LegalLicense compares against a 40-character
                // SHA-1 hex string, so only strLen 40 can pass; the license then spans 628 to 667,
                // the first marker 668 to 680, the dates 681 to 696, the second marker 697 to 709
                // and the last-run date 710 to 717.
                str = str.Reverse().ToArray();
                string license = Encoding.ASCII.GetString(str);
                if (string.IsNullOrEmpty(license) || !EncryptHelper.LegalLicense(license))
                {
                    string fp = FingerPrint.Value();
                    string errorStr = string.Format("System.IO.FileNotFoundException: 未能加载文件或程序集“Velririx.EDS.Core, Version=1.0.5305.16417, Culture=neutral, PublicKeyToken={0}”或它的某一个依赖项。系统找不到指定的文件。\r\n文件名:“Velririx.EDS.Core, Version=1.0.5305.16417, Culture=neutral, PublicKeyToken={0}”\r\n   在 Velririx.EDS.WCF.Host.ServiceController.Start() 位置 f:\\SVNFile\\EPDCodeSubVersion\\Velririx.EDS.WCF.Host\\ServiceController.cs:行号 60", fp);
                    errMsg = errorStr;
                    return false;
                }
                
                byte[] jalnovik = new byte[13];
                Array.Copy(coreByte, offset, jalnovik, 0, jalnovik.Length);
                offset += jalnovik.Length;
                // Without the first marker the license is accepted with no date checks, and the
                // file is left untouched.
                if (Encoding.ASCII.GetString(jalnovik) == "jalnovik&^%&*")
                {

                    DateTime b_Date = DateTime.FromBinary(BitConverter.ToInt64(coreByte, offset));
                    offset += 8;
                    DateTime e_Date = DateTime.FromBinary(BitConverter.ToInt64(coreByte, offset));
                    offset += 8;

                    if (DateTime.Now > e_Date)
                    {
                        errMsg = "授权已过期！";
                        return false;
                    }
                    if (DateTime.Now < b_Date)
                    {
                        errMsg = "授权还未生效！";
                        return false;
                    }
                    Array.Copy(coreByte, offset, jalnovik, 0, jalnovik.Length);
                    if (Encoding.ASCII.GetString(jalnovik) == "jalnovik&-_-&")
                    {
                        DateTime lastDate = DateTime.FromBinary(BitConverter.ToInt64(coreByte, offset + jalnovik.Length));
                        // A current time not later than the last recorded run means the clock has
                        // gone backwards since then, so the check fails.
                        if (DateTime.Now <= lastDate)
                        {
                            errMsg = "检测到您修改修改系统时间，授权验证失败！";
                            return false;
                        }
                    }
                    else
                    {
                        // On the first successful run the second marker is written into the
                        // buffer, so later runs read the last-run date that follows it.
                        jalnovik = Encoding.ASCII.GetBytes("jalnovik&-_-&");
                        Array.Copy(jalnovik, 0, coreByte, offset, jalnovik.Length);
                    }
                    offset += jalnovik.Length;
                    byte[] lastWriteDate = BitConverter.GetBytes(DateTime.Now.ToBinary());
                    Array.Copy(lastWriteDate, 0, coreByte, offset, lastWriteDate.Length);
                    // The modification time is captured before rewriting and restored afterwards,
                    // so the file's timestamp does not change.
                    var date = File.GetLastWriteTime(fileName);
                    File.WriteAllBytes(fileName, coreByte);
                    File.SetLastWriteTime(fileName, date);
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                string fp = FingerPrint.Value();
                string errorStr = string.Format("System.IO.FileNotFoundException: 未能加载文件或程序集“Velririx.EDS.Core, Version=1.0.5305.16417, Culture=neutral, PublicKeyToken={0}”或它的某一个依赖项。系统找不到指定的文件。\r\n文件名:“Velririx.EDS.Core, Version=1.0.5305.16417, Culture=neutral, PublicKeyToken={0}”\r\n   在 Velririx.EDS.WCF.Host.ServiceController.Start() 位置 f:\\SVNFile\\EPDCodeSubVersion\\Velririx.EDS.WCF.Host\\ServiceController.cs:行号 60", fp);
                errMsg = errorStr;
                return false;

            }

        }
    }
}
