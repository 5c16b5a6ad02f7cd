/*
 * Adds an extension that maps TypeTemplate's Activity, Fee, Contract and Service to the
 * CrmBizObjectType members of the same names.
 */
namespace ZalvoLio.Model
{
    public static class TypeTemplateEx
    {
        public static CrmBizObjectType ToCrmObjectType(this TypeTemplate o)
        {
            switch (o)
            {
                case TypeTemplate.Activity:
                    return CrmBizObjectType.Activity;
                case TypeTemplate.Fee:
                    return CrmBizObjectType.Fee;
                case TypeTemplate.Contract:
                    return CrmBizObjectType.Contract;
                case TypeTemplate.Service:
                    return CrmBizObjectType.Service;
                // Any other value, including a number cast to TypeTemplate, falls back to Activity
                // instead of throwing.
                default:
                    return CrmBizObjectType.Activity;
            }
        }
    }
}
