/*
 * Shape of a menu definition: button holds the top-level WeiXinMenu entries.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public class RootWeiXinMenu
    {
        public IEnumerable<WeiXinMenu> button { get; set; }
    }
}
