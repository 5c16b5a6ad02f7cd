namespace ZalvoLio.Business.InterunitService
{
    /// <summary>
    /// 服务请求的操作类型（ReqeustInfo.OperType）
    /// </summary>
    public enum TypeOPerType
    {
        /// <summary>
        /// 添加操作：部门取当前登录用户的部门
        /// </summary>
        AddOper = 1,
    }
}
