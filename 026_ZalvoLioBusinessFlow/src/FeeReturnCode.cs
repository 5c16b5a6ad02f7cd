namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 费用存储过程（spCRM_FeeAdd2 / spCRM_FeeEdit2）的返回值；FeeManager 按它判断保存结果。
    /// </summary>
    public enum FeeReturnCode
    {
        /// <summary>
        /// 成功（FeeManagerDAL.InsertFee2 以 0 判断成功）
        /// </summary>
        Success = 0,
        /// <summary>
        /// 编号重复（116 的 FeeManager 对同一存储过程按 -101 提示编号已存在）
        /// </summary>
        Failure_RepeatSerialNumber = -101,
        /// <summary>
        /// 审批状态已变化，不能修改。存储过程的这个返回值在项目中无处可查，-102 为假定值。
        /// </summary>
        Failure_Edit = -102,
    }
}
