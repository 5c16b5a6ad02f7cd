/*
 * Body that ModifyClient serializes; null properties are left out of the JSON.
 */
namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class CRMModifyClient
    {
        public string vendorID { get; set; }

        public string companyid { get; set; }

        public string servicestarttime { get; set; }

        public string serviceendtime { get; set; }
    }
}
