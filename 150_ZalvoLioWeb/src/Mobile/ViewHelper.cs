using System.Web.Mvc;
using System.Web;

namespace ZalvoLio.Web.Mobile
{
    /// <summary>
    /// 前端辅助方法
    /// </summary>
    public class ViewHelper
    {
    }
}
