using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public partial class FrmLoading : BaseForm
    {
        /// <summary>
        /// Shared across threads with no lock. Each StartLoading pushes one signal, and EndLoading
        /// closes the most recently opened window first.
        /// </summary>
        private static Stack<AutoResetEvent> waiters = new Stack<AutoResetEvent>();

        public FrmLoading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 开启加载窗口
        /// </summary>
        public static void StartLoading()
        {
            //开启加载窗体执行线程
            AutoResetEvent wait = new AutoResetEvent(false);
            //添加等待信号控制
            waiters.Push(wait);
            // The window runs its own modal loop on a delegate-pool thread, so the caller's thread
            // is not blocked.
            new Action<AutoResetEvent>(w =>
            {
                try
                {
                    FrmLoading form = new FrmLoading();
                    // A second thread, started once the window's handle exists (Load), waits for
                    // the close signal and marshals Close onto the window's thread. A signal that
                    // came earlier is kept by the AutoResetEvent.
                    form.Load += (s, e) => new Action<FrmLoading>(f =>
                    {
                        try
                        {
                            //等待关闭信号
                            w.WaitOne();
                            w.Close(); //信号已收到, 释放等待句柄
                            f.Invoke(new System.Windows.Forms.MethodInvoker(f.Close));
                        }
                        catch (System.Exception) { } //忽略异常,避免窗体未创建完成，出现异常
                    }).BeginInvoke(form, null, null);
                    form.ShowDialog();
                }
                catch (System.Exception) { } //忽略异常,避免窗体未创建完成，出现异常
            }).BeginInvoke(wait, null, null);
        }

        public static void EndLoading()
        {
            // Calling this with no pending window does nothing.
            if (waiters.Count > 0)
                waiters.Pop().Set();
        }
    }
}
