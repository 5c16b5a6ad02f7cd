/*
 * Extends GatherBaseFilter with an optional sign action type, where null means unset.
 */
namespace ZalvoLio.Model
{
    public class GatherMineSignFilter : GatherBaseFilter
    {
        
           public SignActionType? SignActionType { get; set; }
    }
}
