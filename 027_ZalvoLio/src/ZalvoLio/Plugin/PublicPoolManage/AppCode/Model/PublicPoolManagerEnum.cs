namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    /// <summary>
    /// 档案分界范围枚举
    /// </summary>
    public enum InterunitRangeType
    {
        /// <summary>
        /// 我圈的档案分界
        /// </summary>
        AllocationMy = 1,
        /// <summary>
        /// 已被圈的档案分界
        /// </summary>
        AllocationInterunit = 2,
        /// <summary>
        /// 未被分配的档案分界
        /// </summary>
        NoAllocationInterunit = 3,
        /// <summary>
        /// 在公海中的档案分界
        /// </summary>
        PoolInterunit = 4,
        /// <summary>
        /// 不在公海中的档案分界
        /// </summary>
        NoPoolInterunit = 5,
        /// <summary>
        /// 正在隶属我的档案分界
        /// </summary>
        MyAllocation = 6
    }

    /// <summary>
    /// 档案分界使用范围
    /// </summary>
    public enum InterunitStyleUse
    {
        /// <summary>
        /// 参数设置
        /// </summary>
        ParameterSetting = 1,
        /// <summary>
        /// 我的档案分界
        /// </summary>
        MyInterunit = 2,
        /// <summary>
        /// 圈档案分界
        /// </summary>
        AllocationInterunit = 3,
        /// <summary>
        /// 公海档案分界
        /// </summary>
        PoolInterunit = 4
    }

    /// <summary>
    /// 员工使用类型
    /// </summary>
    public enum EmployeeUseType
    {
        /// <summary>
        /// 具有档案分界权限
        /// </summary>
        HaveStyleRight = 1,
        /// <summary>
        /// 设置最大可领取数
        /// </summary>
        SetMaxUse = 2,
        /// <summary>
        /// 档案分界管理者,档案分界人员
        /// </summary>
        ManagerAndUser = 3,
    }

    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OperationType
    { 
        /// <summary>
        /// 回收
        /// </summary>
        Recover = 0,
        /// <summary>
        /// 圈入
        /// </summary>
        Allocation = 1,
        /// <summary>
        /// 领取
        /// </summary>
        Receive = 2,
        /// <summary>
        /// 退还
        /// </summary>
        Back = 3,
        /// <summary>
        /// 移入公海
        /// </summary>
        PoolIn=4,
        /// <summary>
        /// 移出公海
        /// </summary>
        PoolOut=5
    }

}
