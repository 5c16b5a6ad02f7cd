/*
 * Three-string query input: company id, type and query content, no logic.
 */
namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class BWBInterunitQueryParmeter
    {
        public string companyid { get; set; }

        public string type { get; set; }

        public string querycontent { get; set; }
    }
}
