/*
 * Wraps MessageBox.Show with fixed captions, buttons and icons, so installer code can show an
 * info, error, question, warning or retry prompt in one call and read the clicked button from the
 * returned DialogResult.
 */
using System.Windows.Forms;

namespace Install
{
	public static class InstallMsgBox
	{
		public static DialogResult Info( string msg )
		{
			return MessageBox.Show( msg, "信息", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}

		public static DialogResult Error( string msg )
		{
			return MessageBox.Show( msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		public static DialogResult Ask( string msg )
		{
			return MessageBox.Show( msg, "询问", MessageBoxButtons.OKCancel, MessageBoxIcon.Question );
		}

		public static DialogResult Warning( string msg )
		{
			return MessageBox.Show( msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}

		public static DialogResult Retry( string msg )
		{
			return MessageBox.Show( msg, "提示", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning );
		}
	}
}
