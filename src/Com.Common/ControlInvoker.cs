/*
 * Runs a delegate on a control's UI thread: synchronously through Control.Invoke when called from
 * another thread, and directly otherwise. Nothing runs if the control has no handle yet or is
 * disposed. Any exception, including one thrown by the delegate, is written to the console and not
 * rethrown.
 */
using System;
using System.Windows.Forms;

namespace Com.Common
{
    /// <summary>
    /// 用于操作UI的执行者
    /// </summary>
    public class ControlInvoker
    {
        /// <summary>
        /// 操作UI控件
        /// </summary>
        /// <param name="ctl">控件名</param>
        /// <param name="thread">需要执行的线程</param>
        public static void Invoke(Control ctl, System.Threading.ThreadStart thread)
        {
            try
            {
                if (!ctl.IsHandleCreated)
                {
                    return;
                }
                if (ctl.IsDisposed)
                {
                    return;
                }
                if (ctl.InvokeRequired)
                {
                    ctl.Invoke(thread);
                }
                else
                {
                    thread();
                }
            }
            catch (Exception exp)
            {
                Console.Write(exp);
            }
        }
    }
}
