/*
 * Extends the activity base filter with a checker type ID and an optional check action.
 */
namespace ZalvoLio.Model
{
    public class ActivityCheckFilter : ActivityBaseFilter
    {
        public string CheckorTypeID { get; set; }

        //只展现[审核][未审核]类型此参数空
        public CheckActionType? CheckActionType { get; set; }

    }
}
