/*
 * Declares a one-method contract that implementers fulfil after a comment is added; the
 * CRMWeiXinNewsInfo argument may be omitted and then arrives as null.
 */
using ZalvoLio.Common;
using System.Web;
using System.Web.Hosting;
using System.Web.Caching;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Common.Model;
using System.Web.UI;
using ZalvoLio.Frame.Plugin;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Model
{
    #region 接口

    public interface IComment
    {
        /// <summary>
        /// 发送评论提醒消息
        /// </summary>
        void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null);
    }
    #endregion
}
