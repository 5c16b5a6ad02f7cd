/*
 * Chains installer windows so the program's lifetime follows whichever form is open. Closing a
 * BaseForm ends the whole application unless MyCloseReason was set to FormJump first.
 * SingleFormFactory holds one live instance per form type so each step can reach its form.
 */
using System.Windows.Forms;

namespace Install
{
    /// <summary>
    /// 窗体关闭的原因
    /// </summary>
    public enum FormCloseReason
    {
        /// <summary>
        /// 用户关闭（退出安装程序）
        /// </summary>
        UserClose = 0,
        /// <summary>
        /// 跳转到下一个窗体（安装程序继续运行）
        /// </summary>
        FormJump = 1,
        /// <summary>
        /// 安装完成（退出安装程序）
        /// </summary>
        InstallComplete = 2
    }

    /// <summary>
    /// 安装程序窗体的基类。安装程序的窗体一个接一个地显示：跳转到下一个窗体时先把 MyCloseReason 设为
    /// FormJump 再关闭本窗体，安装程序继续运行；以其它原因关闭窗体时安装程序退出。
    /// </summary>
    public class BaseForm : Form
    {
        public FormCloseReason MyCloseReason { get; set; }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // MyCloseReason starts as UserClose (0, the enum default), so a form closed by its
            // title-bar button, or by any path that never set FormJump, exits the application.
            if (MyCloseReason != FormCloseReason.FormJump)
            {
                Application.Exit();
            }
        }
    }

    /// <summary>
    /// 每种窗体只有一个实例：Instance 返回还没有释放的那个实例，没有就新建一个。
    /// </summary>
    public static class SingleFormFactory<T> where T : Form, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Closing a modelessly shown form disposes it, so the IsDisposed check makes the
                // next Instance call build a fresh form instead of returning a dead one.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// 安装程序窗体的底板（铺满窗体的背景）。
    /// </summary>
    public class UIControl : UserControl
    {
    }
}
