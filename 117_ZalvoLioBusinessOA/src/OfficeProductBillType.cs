/*
 * Two kinds of office product bill, Register and Applicant, numbered 1 and 2.
 */
namespace ZalvoLio.Business.OA
{
    public enum OfficeProductBillType
    {
        Register = 1,
        Applicant = 2
    }
}
