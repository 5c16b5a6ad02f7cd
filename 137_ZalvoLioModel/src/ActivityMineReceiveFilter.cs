/*
 * Extends the activity base filter with a receiver type ID and an optional sign action.
 */
namespace ZalvoLio.Model
{
    public class ActivityMineReceiveFilter : ActivityBaseFilter
    {
        public string ReceiveTypeID { get; set; }


        //只展现[签收][未签收]类型此参数空
        public SignActionType? SignActionType { get; set; }
    }
}
