/*
 * Flat string-only linkman record; here cid is a string, whereas the linkman parameter model holds
 * it as a nullable int.
 */
namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class BWBModifyLinkmanInfo
    {
        public string companyid { get; set; }

        public string cid { get; set; }
        public string crealname { get; set; }
        public string cmobile { get; set; }
        public string cremark { get; set; }
        public string uniquenumber { get; set; }

    }
}
