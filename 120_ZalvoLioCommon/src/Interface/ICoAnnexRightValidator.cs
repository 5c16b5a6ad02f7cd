namespace ZalvoLio.Common.Interface
{
    /// <summary>
    /// Every check is made per main object id; true allows that action on its attachments, false
    /// refuses it.
    /// </summary>
    public interface ICoAnnexRightValidator
    {
        /// <summary>
        /// 如果返回true，则表示有查看权限。
        /// </summary>
        bool canView(string coMainObjectId);

        /// <summary>
        /// 如果返回true，则表示有增加权限。
        /// </summary>
        bool canAdd(string coMainObjectId);

        /// <summary>
        /// 如果返回true，则表示有编辑权限。
        /// </summary>
        bool canEdit(string coMainObjectId);

        /// <summary>
        /// 如果返回true，则表示有删除权限。
        /// </summary>
        bool canRemove(string coMainObjectId);
    }
}
