/*
 * Returns the attachments of one business object. The type parameter is parsed as an integer
 * CrmBizObjectType and typeId names the object. Each AnnexInfo is copied into the Entities list of
 * a successful result.
 */
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获得附件列表
    /// </summary>
    public class GetAnnexList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var p = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            CrmBizObjectType type = (CrmBizObjectType)System.Convert.ToInt32(p.Parameters["type"] as string);
            List<AnnexInfo>annexs= UtilityManager.GetAnnexList(this.CurrentUser, type, p.Parameters["typeId"] as string);
            var result=new FetchResult { IsSuccess = true,Entities=new List<object>()};
            annexs.ForEach(annex=>{result.Entities.Add(annex);});
            return result;
        }
    }
}
