/*
 * Paged car search filter that adds the car state as a string.
 */
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    public class CarFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 车辆状态（正常/维修/报废）
        /// </summary>
        public string State { get; set; }
    }
}
