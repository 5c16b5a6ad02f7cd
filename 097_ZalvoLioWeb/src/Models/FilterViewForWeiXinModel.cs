/*
 * Plain data holder for a filter entry: its icon font, callback, id, name, default value and text,
 * and click handler.
 */
using System.Web;

namespace ZalvoLio.Web.Models
{
    public class FilterViewForWeiXinModel
    {
        public string IconFont { get; set; }
        public string Callback { get; set; }

        public string Id { get; set; }
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultText { get; set; }
        public string Click { get; set; }
    }
}
