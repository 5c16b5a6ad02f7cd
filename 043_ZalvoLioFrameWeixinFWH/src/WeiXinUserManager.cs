/*
 * Static wrappers for the WeChat follower endpoints: groups, group membership, remark names, user
 * info and the follower list. Request bodies are built and sent the same way as elsewhere in this
 * namespace: anonymous object, null properties omitted, UTF-8 bytes in a MemoryStream rewound to
 * 0, then HttpUtil.HttpPost. Error handling takes three forms. CreateGroup, GetAllGroup,
 * QueryUserGroup and GetUserInfo report failure through the haserr and errmsg out parameters,
 * returning null or -1. BatGetUserInfo and GetUserList throw an Exception carrying errmsg. The
 * remaining methods return the raw WeiXinErrResult for the caller to check.
 */
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinFWH.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// 用户管理
    /// </summary>
    public class WeiXinUserManager
    {
        /// <summary>
        /// Every URL template in this class takes the access token as {0}; only the GET templates
        /// have further placeholders.
        /// </summary>
        const string conCreateGroup = "https://api.weixin.qq.com/cgi-bin/groups/create?access_token={0}";

        /// <summary>
        /// (创建分组)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Create group )
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="haserr"></param>
        /// <returns></returns>
        public static WeiXinUserCreateGroupResult CreateGroup(string accesstoken,string groupname, out bool haserr,out string errmsg)
        {
            // The out parameters are set before any work, so on success the caller sees haserr
            // false and errmsg null.
            haserr = false;
            errmsg = null;
            // The nested anonymous objects produce {"group":{"name":...}}; a null groupname leaves
            // an empty group object, because the null name is dropped.
            var data = new
            {
                group = new
                {
                    name = groupname
                }
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                // Rewinds the stream so that HttpPost reads the body from the first byte rather
                // than from the end.
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conCreateGroup, accesstoken), ms);
                // WeiXinErrResult.isErrResult decides whether the reply is an error; only if it is
                // not does the text get parsed as a group result.
                if (WeiXinErrResult.isErrResult(result))
                {
                    var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                    haserr = true;
                    errmsg = errresult.errmsg;
                    // On an error the method returns null, so callers must test haserr or null
                    // before using the result.
                    return null;
                }
                return JsonConvert.DeserializeObject<WeiXinUserCreateGroupResult>(result);
            }
        }



        const string conGetGroup = "https://api.weixin.qq.com/cgi-bin/groups/get?access_token={0}";

        /// <summary>
        ///(获取所有分组)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Get all groups )
        /// </summary>
        /// <param name="haserr"></param>
        /// <returns></returns>
        public static WeiXinUserGroupList GetAllGroup(string accesstoken, out bool haserr, out string errmsg)
        {
            haserr = false;
            errmsg = null;
            // GET with no body; an error reply sets haserr and errmsg and returns null, the same
            // way as CreateGroup.
            var result = HttpUtil.HttpGet(string.Format(conGetGroup, accesstoken));
            if (WeiXinErrResult.isErrResult(result))
            {
                var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                haserr = true;
                errmsg = errresult.errmsg;
                return null;
            }
            return JsonConvert.DeserializeObject<WeiXinUserGroupList>(result);
        }


        const string conQueryUserGroup = "https://api.weixin.qq.com/cgi-bin/groups/getid?access_token={0}";
        /// <summary>
        /// (查询用户所在分组)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Query the group in which the user is located )
        /// </summary>
        /// <returns></returns>
        public static int QueryUserGroup(string accesstoken,string openid, out bool haserr, out string errmsg)
        {
            haserr = false;
            errmsg = null;
            // The @ only lets a keyword-like name be used as an identifier; the JSON key is plain
            // "openid".
            var data = new
            {
              @openid=openid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conQueryUserGroup, accesstoken), ms);
                if (WeiXinErrResult.isErrResult(result))
                {
                    var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                    haserr = true;
                    errmsg = errresult.errmsg;
                    // -1 is the failure value here; callers must check haserr, or compare against
                    // -1, before using the group id.
                    return -1;
                }
                var group= JsonConvert.DeserializeObject<WeiXinUserGroupid>(result);
                // Only the groupid field of the parsed reply is returned; the rest of
                // WeiXinUserGroupid is discarded.
                return group.groupid;
            }
        }


        const string conModifyGroup = "https://api.weixin.qq.com/cgi-bin/groups/update?access_token={0}";

        /// <summary>
        /// (修改分组名)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Modify group name )
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static WeiXinErrResult ModifyGroup(string accesstoken,string groupname, int groupid)
        {
            // Both id and name go inside "group"; id is an int and is never dropped, while a null
            // name would leave only the id.
            var data = new
            {
                group = new
                {
                    id = groupid,
                    name = groupname
                }
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conModifyGroup, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }


        const string conChangeUserGroup = "https://api.weixin.qq.com/cgi-bin/groups/members/update?access_token={0}";

        /// <summary>
        ///(移动用户分组)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Move user group )
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="openid"></param>
        /// <param name="togroupid"></param>
        /// <returns></returns>
        public static WeiXinErrResult ChangeUserGroup(string accesstoken, string openid, int togroupid)
        {
            // openid and to_groupid are sent at the top level of the body, not inside a group
            // object.
            var data = new
            {
                openid = openid,
                to_groupid = togroupid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conChangeUserGroup, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }


        const string conBatchChangeUserGroup = "https://api.weixin.qq.com/cgi-bin/groups/members/batchupdate?access_token={0}";


        public static WeiXinErrResult BatchChangeUserGroup(string accesstoken, List<string> openids, int togroupid)
        {
            // openid_list is sent as a JSON array of the given strings; a null list drops the key
            // entirely, leaving only to_groupid.
            var data = new
            {
                @openid_list = openids,
                @to_groupid = togroupid
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conBatchChangeUserGroup, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }


        const string conDelGroup = "https://api.weixin.qq.com/cgi-bin/groups/delete?access_token={0}";
         /// <summary>
        /// 删除分组(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Delete group )
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public static WeiXinErrResult DelGroup(string accesstoken,int groupid)
        {
            // Deletion needs only the id, nested as {"group":{"id":...}}, the same shape used by
            // ModifyGroup without the name.
            var data = new
            {
                group =new {
                     id=groupid
               }
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conDelGroup, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }

        const string conSetUserRemark = "https://api.weixin.qq.com/cgi-bin/user/info/updateremark?access_token={0}";

        /// <summary>
        /// 设置用户备注名(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Set the user's remark name )
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="openid"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public static WeiXinErrResult SetUserRemark(string accesstoken,string openid,string remark)
        {
            // The body carries openid and remark at the top level; a null remark is dropped from
            // the JSON rather than sent as null.
            var data = new
            {
               @openid=openid,
               @remark=remark
            };
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            var jsondata = JsonConvert.SerializeObject(data, setting);
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var result = HttpUtil.HttpPost(string.Format(conSetUserRemark, accesstoken), ms);
                return JsonConvert.DeserializeObject<WeiXinErrResult>(result);
            }
        }





        /// <summary>
        /// {0} is the access token, {1} the openid and {2} the language code passed to the lang
        /// parameter.
        /// </summary>
        const string conGetUserInfo = "https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang={2}";

        /// <summary>
        /// 获取用户基本信息(包括关注状态、用户关注时间等信息)(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Get the user's basic information (including the user's follow status, the user's follow time and other information) )
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="openid">普通用户的标识，对当前公众号唯一</param>
        /// <param name="haserr"></param>
        /// <param name="errmsg"></param>
        /// <param name="language">	国家地区语言版本，zh_CN 简体，zh_TW 繁体，en 英语，zh-CN 简体，zh-TW 繁体，en 英语</param>
        /// <returns></returns>
        public static WeiXinUserInfo GetUserInfo(string accesstoken, string openid, out bool haserr, out string errmsg, string language = "zh-CN")
        {
            haserr = false;
            errmsg = null;
            // language defaults to "zh-CN" when the caller omits it, and the value is placed in
            // the lang query parameter as given.
            var result = HttpUtil.HttpGet(string.Format(conGetUserInfo, accesstoken, openid, language));
            if (WeiXinErrResult.isErrResult(result))
            {
                var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                haserr = true;
                errmsg = errresult.errmsg;
                return null;
            }
            return JsonConvert.DeserializeObject<WeiXinUserInfo>(result);
        }





        const string conBatGetUserInfo = "https://api.weixin.qq.com/cgi-bin/user/info/batchget?access_token={0}";
        /// <summary>
        /// 批量获取用户基本信息(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Batch access to basic user information )
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="openid"></param>
        /// <returns></returns>
        public static WeiXinUserInfoList BatGetUserInfo(string accesstoken, WeiXinBatGetUserInfoList openid)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //忽略空值
            setting.NullValueHandling = NullValueHandling.Ignore;
            // The caller's WeiXinBatGetUserInfoList is serialized as the whole body, so its
            // property names set the JSON keys the endpoint receives.
            var jsondata = JsonConvert.SerializeObject(openid, setting);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] b = Encoding.UTF8.GetBytes(jsondata);
                ms.Write(b, 0, b.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var result = HttpUtil.HttpPost(string.Format(conBatGetUserInfo, accesstoken), ms);
                // Unlike GetUserInfo, this method throws an Exception carrying errmsg on an error
                // reply instead of using out parameters.
                if (WeiXinErrResult.isErrResult(result))
                {
                    var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                    throw new Exception(errresult.errmsg);
                }
                return JsonConvert.DeserializeObject<WeiXinUserInfoList>(result);
            }
        }



        /// <summary>
        /// {1} is the openid to resume listing from; the existing parameter note says an empty
        /// value starts from the beginning.
        /// </summary>
        const string conGetUserList = "https://api.weixin.qq.com/cgi-bin/user/get?access_token={0}&next_openid={1}";

        /// <summary>
        /// 获取用户列表(WEI XIN OFFICIAL ACCOUNTS PLATFORM DEVELOPMENT DOCUMENTATION: Get user list )
        /// </summary>
        /// <param name="accesstoken"></param>
        /// <param name="nextopenid">第一个拉取的OPENID，不填默认从头开始拉取</param>
        /// <returns></returns>
        public static WeiXinUserList GetUserList(string accesstoken, string nextopenid)
        {
            // string.Format inserts an empty string for a null nextopenid, so null and "" both
            // yield an empty next_openid and a listing from the start.
            var result = HttpUtil.HttpGet(string.Format(conGetUserList, accesstoken,nextopenid));
            if (WeiXinErrResult.isErrResult(result))
            {
                var errresult = JsonConvert.DeserializeObject<WeiXinErrResult>(result);
                throw new Exception(errresult.errmsg);
            }
            return JsonConvert.DeserializeObject<WeiXinUserList>(result);
        }
    }
}
