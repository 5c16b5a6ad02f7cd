/*
 * Response classes that extend WeiXinErrResult. Each one inherits errcode and errmsg and adds the
 * fields that come back with a particular call: a job id, invite or sync details, a created
 * department id, or user and department lists.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    public class WeiXinAsyncTaskSendErrResult : WeiXinErrResult
    {
        /// <summary>
        /// jobid
        /// </summary>
        public string jobid { get; set; }
    }

    public class WeiXinInviteuserErrResult : WeiXinErrResult
    {
        public string userid { get; set; }
        public int invitetype { get; set; }
    }


    public class WeiXinAsyncUserErrResult : WeiXinErrResult
    {
        public int action { get; set; }
        public string userid { get; set; }
    }

    public class WeiXinAsyncDepErrResult : WeiXinErrResult
    {
        public int action { get; set; }
        public string partyid { get; set; }
    }

    public class WeiXinCallAttentionErrResult : WeiXinErrResult
    {
        public int type { get; set; }
    }

    public class WeiXinCreateDepErrResult : WeiXinErrResult
    {
        public int id { get; set; }
    }

    /// <summary>
    /// This list's element type is WeiXinUserBasic, while WeiXinDepUserErrResult below uses
    /// WeiXinUser.
    /// </summary>
    public class WeiXinDepThumbUserErrResult : WeiXinErrResult
    {
        public List<WeiXinUserBasic> userlist { get; set; }
    }

    public class WeiXinDepUserErrResult : WeiXinErrResult
    {
        public List<WeiXinUser> userlist { get; set; }
    }

    public class WeiXinGetDepErrResult : WeiXinErrResult
    {
        public List<WeiXinDep> department { get; set; }
    }
}
