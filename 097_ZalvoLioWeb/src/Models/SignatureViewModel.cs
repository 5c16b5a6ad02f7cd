/*
 * Plain data holder for a signature field's id, default value, callback and optional edit flag.
 */
using System.Web;

namespace ZalvoLio.Web.Models
{
    public class SignatureViewModel
    {
        public string Id { get; set; }
        public string DefaultValue { get; set; }
        public string Callback { get; set; }
        public bool? AllowEdit { get; set; }
    }
}
