/*
 * Plain data holder returned by a GetNodeForClientHandler; it pairs a tree identifier and a node
 * identifier with a DataSet payload and has no behavior of its own.
 */
using System;
using System.Data;

namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// Node 的摘要说明。
	/// </summary>
	public class Node
	{
		private string m_treeid = String.Empty;
		private string m_nodeid = String.Empty;
		private DataSet m_data;
		public string TreeID
		{
			get { return m_treeid; }
			set { m_treeid = value; }
		}
		public string NodeID
		{
			get { return m_nodeid; }
			set { m_nodeid = value; }
		}
		public DataSet Data
		{
			get { return m_data; }
			set { m_data = value; }
		}
		public Node()
		{			
		}
	}
}
