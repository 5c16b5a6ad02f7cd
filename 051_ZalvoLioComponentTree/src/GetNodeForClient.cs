namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// GetNodeForClient 的摘要说明。
	/// </summary>
	public delegate Node GetNodeForClientHandler(string userID
												,string TreeID
												,string Flag
												,string ObjectID
												,string ObjectType
												,string NodeID
												,string NodeKey);
}
