/*
 * Paged car query filter that adds a State criterion to the shared pager base.
 */
using System;
using ZalvoLio.Model;


namespace ZalvoLio.OA
{
    public class CarFilter : ZalvoLio.Model.FilterBaseWithPager
    {
        public String  State { get; set; }
    }
}
