/*
 * Tests the loading window, which StartLoading opens and EndLoading closes asynchronously, and the
 * font chosen from the UI culture. WaitForLoading polls Application.OpenForms, so a test passes
 * only once the window has actually reached the expected state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class FormTests
    {
        public FormTests()
        {
            // 窗体不在线程池线程上留下 WinForms 的同步上下文, 否则之后在该线程上的同步 HTTP 调用会卡住
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        private static FrmLoading WaitForLoading(bool open)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, until the window's visibility
            // equals open. When waiting for it to close, it returns null once no form exists.
            for (int i = 0; i < 100; i++)
            {
                var form = Application.OpenForms.OfType<FrmLoading>().FirstOrDefault();
                if ((form != null && form.Visible) == open)
                {
                    return form;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(open ? "the loading window did not open" : "the loading window did not close");
        }

        [Fact]
        public void StartLoadingShowsTheWindowAndEndLoadingClosesIt()
        {
            FrmLoading.StartLoading();
            var form = WaitForLoading(true);

            // Single throws unless the window holds exactly one picture box, whose image must be
            // 190 by 14.
            var picture = form.Controls.OfType<PictureBox>().Single();
            Assert.Equal(190, picture.Image.Width);
            Assert.Equal(14, picture.Image.Height);
            FrmLoading.EndLoading();
            WaitForLoading(false);
        }

        [Fact]
        public void EndLoadingRightAfterStartLoadingClosesTheWindow()
        {
            // 关闭信号早于窗体句柄创建时, 窗体也要关闭
            FrmLoading.StartLoading();
            FrmLoading.EndLoading();
            // The three-second pause lets a late window appear first, so the close check cannot
            // pass only because the form was not yet shown.
            Thread.Sleep(3000);
            WaitForLoading(false);
        }

        [Fact]
        public void FontFollowsTheUiCulture()
        {
            // The thread's UI culture is saved and restored in finally so that later tests keep
            // theirs.
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
                // ja-JP maps to "MS Gothic" and en-US to "Arial".
                Assert.Equal("MS Gothic", FontUtil.CurrentFont());
                // 没有字体文件时记录错误, 窗体照常创建
                var log = new LogReader();
                using (var form = new BaseForm())
                {
                    // Reading Handle forces the window to be created before the log is checked for
                    // the font error.
                    Assert.NotEqual(IntPtr.Zero, form.Handle);
                }
                Assert.Contains(log.Messages("EdsLogger"), o => o.StartsWith("ERROR winForm日文字体设置失败!"));

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Arial", FontUtil.CurrentFont());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
