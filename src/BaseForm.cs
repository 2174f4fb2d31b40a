/*
 * Form base class that builds its window handle only once, passes the form to FontUtil.Setfont
 * after creation, and, if creation fails, forces a garbage collection and retries with
 * RecreateHandle.
 */
using System.Windows.Forms;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    /// <summary>
    /// 模态窗口的基类。
    /// </summary>
    public class BaseForm : Form
    {
        protected override void CreateHandle()
        {
            if (!IsHandleCreated)
            {
                try
                {
                    base.CreateHandle();
                    FontUtil.Setfont(this);
                }
                catch
                {
                    //无视异常
                }
                finally
                {
                    // Runs whether or not the first attempt threw; the retry happens only when no
                    // handle exists yet.
                    if (!IsHandleCreated)
                    {
                        System.GC.Collect();
                        RecreateHandle();
                        FontUtil.Setfont(this);
                    }
                }
            }
        }
    }
}
