namespace ZalvoLio.Common.UIControls
{
    /// <summary>
    /// 弹出树的选择方式（CrmCommonWidgets.PopupTree）
    /// </summary>
    public enum CheckModel
    {
        /// <summary>
        /// 只能选择叶子节点（有下级的节点不可选）
        /// </summary>
        OnlySelectLeaf,
    }
}
