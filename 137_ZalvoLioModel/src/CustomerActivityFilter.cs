/*
 * Customer activity filter with no members of its own beyond FilterBaseWithPager.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CustomerActivityFilter : FilterBaseWithPager
    {
        
    }
}
