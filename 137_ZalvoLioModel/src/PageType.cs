namespace ZalvoLio.Model
{
    /// <summary>
    /// 页面类型：字段的 IsShowInAdd 为 None 时不在新增页显示；新增页读取的明细表序号（TablePrefix）
    /// </summary>
    public enum PageType
    {
        None = 0,
        /// <summary>PC 新增页，读取第一张明细表</summary>
        CrmAdd = 1,
        /// <summary>微信新增页，与其它微信新增页一样读取第一张明细表</summary>
        AddWeiXinApp = CrmAdd
    }
}
