using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 部门变化通知插件（部门删除移数据、部门移动）
    /// </summary>
    public interface IPlugin_DepartmentChange
    {
        /// <summary>
        /// 部门删除前，数据已从 srcDepTypeId 移到 destDepTypeId
        /// </summary>
        void DepartmentMoveData(LoginUserInfo curUser, string srcDepTypeId, string destDepTypeId);

        /// <summary>
        /// 部门移动（第二个参数为部门，第三个为移动后的新编号或原路径）
        /// </summary>
        void DepartmentMove(LoginUserInfo curUser, string depTypeId, string newValue);
    }
}
