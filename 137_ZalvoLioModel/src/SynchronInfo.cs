namespace ZalvoLio.Model
{
    /// <summary>
    /// These numeric values are the bill type codes used when syncing; changing one breaks matching
    /// with stored codes.
    /// </summary>
    public enum K3BillType
    {
        Income=4,//收款
        Payment=66,//付款
        Sell=34,//销售
        Purchase=45
    }
    /// <summary>
    /// Codes differ from K3BillType for the same names: Sell is 11 here and 34 there, and 45 and 34
    /// mean other types.
    /// </summary>
    public enum RENMETRABillType
    {
        Income=4,//收款
        Payment=66,//付款
        Sell=11,//销售
        ReturnedSell=45,//退货销售
        Purchase=34,//购买
        ReturnedPurchase=6,//退货购买
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        SK = 67,
        SR = 68,
    }
    public enum SynchronType
    {
        Interunit,//科目
        Commodity,//产品
        Department,//部门
        Employee
    }
}
