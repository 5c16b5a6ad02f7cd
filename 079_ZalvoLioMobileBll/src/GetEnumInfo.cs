/*
 * Returns an id/name option list chosen by the enumType parameter: "1" reads schedule styles and
 * "2" reads contact classifications. Both are ordered by SortOrder and mapped to EnumInfo.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
 
 
namespace ZalvoLio.Mobile.Bll
{
    public class GetEnumInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmdObj = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string enumType = cmdObj.Parameters["enumType"] as string;
                CmdWrapper cmd = CmdHelper.CommandText<EnumInfo>(); 
                if ("1".Equals(enumType))
                {
                    cmd.Text = "SELECT id,[Name] FROM  [dbo].[CRM_ScheduleStyle] ORDER BY [SortOrder] ";
                }
                else if ("2".Equals(enumType))
                {
                    // This is the same query AddLinkManView runs to fill the options of the
                    // contact classification field.
                    cmd.Text = "SELECT id,[Name] FROM  [dbo].[CRM_LinkManClassification1] ORDER BY [SortOrder] ";
                }  
                return DbContext.Execute(cmd);
            }
            catch (Exception e)
            {

                return (new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                });
            }
        }
    }
}
