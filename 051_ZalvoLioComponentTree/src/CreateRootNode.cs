namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// CreateRootNode 的摘要说明。
	/// </summary>
	public delegate void CreateRootNodeHandler(object Sender,CreateRootNodeEventArgs e);
}
