/*
 * Returns the attachment list for one business object. It reads objectType and typeId from the
 * command parameters, rejects blank values, and wraps the list from UtilityManager.GetAnnexList in
 * a single AnnexBase entity. Any exception, including a non-numeric objectType, becomes a failed
 * FetchResult carrying the exception message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取附件列表。
    /// </summary>
    public class GetAnnex : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                //附件所属对象
                string objectType = cmd.Parameters["objectType"] as string;
                //对象编号
                string typeId = cmd.Parameters["typeId"] as string;

                // The as string casts give null when a parameter arrives as a non-string JSON
                // value, so that input fails here as if it were blank.
                if (string.IsNullOrWhiteSpace(objectType))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "附件所属对象不能为空。" };
                }
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "对象编号不能为空。" };
                }

                // objectType must be the integer value of a CrmBizObjectType, e.g. "5" casts to
                // the member numbered 5; Convert.ToInt32 throws on text like "abc", and the catch
                // reports it.
                var re = new AnnexBase()
                {
                    Annexs = UtilityManager.GetAnnexList(CurrentUser, (CrmBizObjectType) Convert.ToInt32(objectType), typeId)
                };
                return new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>()
                    {
                        re
                    }
                };   
            }
            catch (Exception e)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                };
            }
        }
    }
}
