/*
 * K3BillType gives four bill kinds explicit integer codes; SynchronType lists four kinds numbered
 * from zero.
 */
namespace ZalvoLio.ERP.Model
{
    public enum K3BillType
    {
        Purchase = 45,
        Payment = 66,
        Sell = 34,
        Income = 4
    }

    public enum SynchronType
    {
        Interunit, //往来企业
        Commodity, //商品
        Department, //部门
        Employee //员工
    }
}
