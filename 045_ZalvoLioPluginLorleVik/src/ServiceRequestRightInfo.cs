namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 服务请求权限Info类
    /// </summary>
    public class ServiceRequestRightInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 操作对象：用户/组Id
        /// </summary>
        public string ObjectTypeId { get; set; }
        /// <summary>
        /// 操作对象名称
        /// </summary>
        public string ObjectName { get; set; }
        /// <summary>
        /// 查看权限
        /// </summary>
        public int ViewRight { get; set; }
        /// <summary>
        /// 操作权限
        /// </summary>
        public int OperationRight { get; set; }
        /// <summary>
        /// 权限对象：1个人，2群组(用户组)
        /// </summary>
        public InterunitCircleRightObjectType ObjectType { get; set; }
    }

    /// <summary>
    /// 服务请求权限的类型
    /// </summary>
    public enum ServiceRequestRightType
    {
        /// <summary>
        /// 使用于设置权限,无权查看
        /// </summary>
        ViewNone = 0,
        /// <summary>
        /// 查看由自己创建的
        /// </summary>
        ViewSelf = 1,
        /// <summary>
        /// 查看部门及子部门
        /// </summary>
        ViewDepartment = 2,
        /// <summary>
        /// 查看所有对象
        /// </summary>
        ViewAll = 4,

        /// <summary>
        /// 添加
        /// </summary>
        Add = 8,
        /// <summary>
        /// 编辑自己创建的
        /// </summary>
        EditSelf = 16,
        /// <summary>
        /// 编辑服务请求的拥有者非自己的
        /// </summary>
        EditAll = 32,

        /// <summary>
        /// 删除自己创建的服务请求
        /// </summary>
        DeleteSelf = 64,
        /// <summary>
        /// 删除自己创建的以外服务请求
        /// </summary>
        DeleteAll = 128,

        /// <summary>
        /// 派工
        /// </summary>
        Distribute = 256,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 512,
        /// <summary>
        /// Every value is a distinct power of two, so rights combine with | and are tested with
        /// &amp;; a new member must take the next power, 2048.
        /// </summary>
        Completed = 1024
    }
}
