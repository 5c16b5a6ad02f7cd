namespace DataExport
{
    /// <summary>
    /// 导入存储过程（spCRM_InterunitAddForImportOnline 等）的 ErrorCode 返回值；0 为成功。
    /// The values are the ones the web import (part 062) reads from the same procedures.
    /// </summary>
    public enum DataReturnCode
    {
        /// <summary>
        /// 编码已存在
        /// </summary>
        KEYERROR = -1,
        /// <summary>
        /// 名称已存在
        /// </summary>
        NAMEERROR = -2,
        /// <summary>
        /// 参数值中包含重复或未定义的扩展字段值
        /// </summary>
        PARAMETERERROR = -3
    }
}
