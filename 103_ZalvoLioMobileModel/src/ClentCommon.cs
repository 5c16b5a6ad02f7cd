namespace ZalvoLio.Mobile.Model
{

    /// <summary>
    /// 员工类型
    /// </summary>
    public enum EmployeeType
    {
        /// <summary>
        /// 审核人
        /// </summary>
        Checker = 1,

        /// <summary>
        /// 签收人
        /// </summary>
        Signer = 2,

        /// <summary>
        /// 其他
        /// </summary>
        Other = 3,
        Customer,
        Employee,
        ConcernPerson,
        Operator,
    }

    /// <summary>
    /// 按钮权限位数值分配
    /// </summary>
    public enum DetailRightType
    {
        /// <summary>
        /// 审核
        /// </summary>
        Check = 1,

        /// <summary>
        /// 签收
        /// </summary>
        Sign = 2,

        /// <summary>
        /// 添加销售过程
        /// </summary>
        AddSalesProcessNote = 4,

        /// <summary>
        /// 添加业务过程
        /// </summary>
        AddServiceProcess = 8,

        /// <summary>
        /// 撤销
        /// </summary>
        Return = 16,

        /// <summary>
        /// 允许当前人修改的权限
        /// </summary>
        ModifyWrite = 32,

        /// <summary>
        /// 填写
        /// </summary>
        Write = 64,

        /// <summary>
        /// 添加批注
        /// </summary>
        AddRemark = 128,

        /// <summary>
        /// 添加审核
        /// </summary>
        AddCheck = 512,

        /// <summary>
        /// 添加签收
        /// </summary>
        AddSign = 1024,

        /// <summary>
        /// 修改审核
        /// </summary>
        ModifyCheck = 2048,

        /// <summary>
        /// 修改签收
        /// </summary>
        ModifySign = 4096,

        /// <summary>
        /// 添加填写权限
        /// </summary>
        AddWrite = 8192,

        /// <summary>
        /// 回复讨论
        /// </summary>
        ReplyTopic = 16384

    } 

}
