/*
 * Carries data between TreeControl and an onCreateRootNode handler. The control fills only Flag
 * before raising the event. Afterwards it adds an extra root node only if the handler set Data,
 * and takes that node's key, dynamic mode and checked state from Key, isDyMode and isChecked.
 */
using System;
using System.Data;
using System.ComponentModel;

namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// CreateRootNodeEventArgs 的摘要说明。
	/// </summary>
	public class CreateRootNodeEventArgs:EventArgs
	{
		private string m_Key = String.Empty;
		private string m_Flag = String.Empty;	
		private bool m_isDyMode;
		private DataRow m_Row;
		private bool m_isChecked;

		public bool isDyMode
		{
			get { return m_isDyMode;}
			set { m_isDyMode = value; }
		}
		public string Key
		{
			get { return m_Key; }
			set { m_Key = value; }
		}
		public DataRow Data
		{
			get { return m_Row; }
			set { m_Row = value; }
		}
		public bool isChecked
		{
			get { return m_isChecked; }
			set { m_isChecked = value; }
		}
		//自定义类型标识
		public string Flag
		{
			get { return m_Flag; }
			set { m_Flag = value; }
		}					

		public CreateRootNodeEventArgs()
		{						
		}
	}
}
