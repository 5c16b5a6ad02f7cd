/*
 * Bill type codes. Leading zeros, as in 04, are plain decimal literals in C#, so Income is 4.
 */
namespace ZalvoLio.Model
{
   public enum V3BillType
    {
        Income = 04,
        Payment = 66,
        Sell = 11,
        ReturnedSell = 45,
        Purchase = 34,
        ReturnedPurchase = 06,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        Sale = 67,
        SaleBack = 68,
        // 以下名称供 145 的 V3ManagerDAL 使用（新成员在上面的成员之后编号；退货即退购货）
        销售 = Sell,
        销售退货 = ReturnedSell,
        购货 = Purchase,
        退货 = ReturnedPurchase,
        销售发票 = 69,
        收款发票 = 70,
    }
}
