namespace ZalvoLio.Model
{
    /// <summary>
    /// 分类代码（FWBMFL：服务部门分类）；服务请求页的部门树把它的值作为 int 传给 PopupTree
    /// </summary>
    public enum ClassifyCode
    {
        FWBMFL,
    }
}
