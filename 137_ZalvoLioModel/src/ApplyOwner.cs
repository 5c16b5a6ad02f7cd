namespace ZalvoLio.Model
{
    /// <summary>
    /// 明细字段所属的版本（作为明细表的表前缀序号传给 GetDetailFiled）
    /// </summary>
    public enum ApplyOwner
    {
        PackageEdition = TableNamePrefix.CrmBizObjectDetail
    }
}
