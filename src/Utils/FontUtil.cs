/*
 * Switches Windows Forms dialogs to a bundled MS Gothic font when the UI culture is Japanese, and
 * reports which font name to use under the same culture test.
 */
using System.Drawing;
using System.Drawing.Text;
using System;
using System.IO;
using System.Windows.Forms;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class FontUtil
    {
        public static void Setfont(Form form)
        {
            try
            {
                string str = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
                if (str == "ja" || str == "ja-JP" || str == "ja_JP")
                {
                    PrivateFontCollection pfc = new PrivateFontCollection();
                    string fontFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Fonts\MSGothic.ttc");
                    // The font file is expected in a Fonts folder under the base directory; a
                    // missing file or any other error is logged and the form keeps its current
                    // font.
                    pfc.AddFontFile(fontFile);
                    Font font = new Font(pfc.Families[0].Name, 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
                    form.Font = font;
                    // Only the form's direct child controls are assigned here; nested controls are
                    // not visited.
                    foreach (Control item in form.Controls)
                    {
                        item.Font = font;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Commons.EdsLoggers.Error("EdsLogger","winForm日文字体设置失败!", ex);
            }
        }

        public static string CurrentFont()
        {
            string fontId = "Arial";
            string str = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
            if (str == "ja" || str == "ja-JP" || str == "ja_JP")
            {
                fontId = "MS Gothic";
            }
            return fontId;
        }
    }
}
