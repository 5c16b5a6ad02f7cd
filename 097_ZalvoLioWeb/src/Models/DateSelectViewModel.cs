/*
 * Carries the keys, values and callback for a start/end date selection, with the keys defaulting
 * to start_date and end_date when constructed.
 */
using System.Web;

namespace ZalvoLio.Web.Models
{
    public class DateSelectViewModel
    {
        public string StartKey { get;set;}
        public string StartValue { get;set;}
        public string EndKey{ get;set;}
        public string EndValue{ get;set;}
        public string Callback { get; set; }

        public DateSelectViewModel()
        {
            StartKey = "start_date";
            EndKey = "end_date";
        }
    }
}
