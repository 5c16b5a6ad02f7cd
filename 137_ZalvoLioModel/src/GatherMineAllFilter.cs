/*
 * Declares a filter that inherits GatherBaseFilter unchanged and adds no members.
 */
namespace ZalvoLio.Model
{
	 public class GatherMineAllFilter:GatherBaseFilter
	{
		  
	}
}
