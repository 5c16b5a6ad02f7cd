/*
 * Reads partner corporations from CRM_PartnerCorp, optionally narrowed to one code, and returns
 * the DbContext result directly.
 */
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 服务伙伴
    /// </summary>
    public class GetPartnerCorp:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var p = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            string code = null; 
            if (p.Parameters.ContainsKey("code"))
            {
                code= p.Parameters["code"] as string;
            }
            // When the code key is absent, null is passed explicitly. The default of GetCorps
            // therefore does not apply, and every row is returned.
            var entities=GetCorps(code);
            return entities;
        }

        public static FetchResult GetCorps(string code="MDWL")
        {
            var cmd = CmdHelper.CommandText<PartnerCorp>();
            cmd.Text  =@" SELECT Id,Code,Name,Enable,Remark FROM CRM_PartnerCorp ";
            // The code is bound as the @code parameter rather than written into the SQL text. A
            // null or empty code leaves the query unfiltered.
            if (!string.IsNullOrEmpty(code))
            {
                cmd.Text += " WHERE Code=@code";
                cmd.Parameters = new  List<DbParam>(){
                         CmdHelper.CreateParam("@code",code)
                };
            }
         
            return DbContext.Execute(cmd); 
        }
    }
}
