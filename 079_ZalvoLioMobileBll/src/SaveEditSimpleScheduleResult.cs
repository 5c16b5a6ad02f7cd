/*
 * Overwrites the text of a schedule result. The first entity's TypeId and Content are bound as
 * parameters to an UPDATE on CRM_ScheduleResult, and DbContext's result is returned. Any exception
 * becomes a failed result with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    public class SaveEditSimpleScheduleResult : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var entity = JsonConvert.DeserializeObject<CmdLight<ResultOrCommentInfo>>(cmdJson).Entities.FirstOrDefault();
                if (entity == null)
                {
                    // An empty entity list is reported as a missing schedule result rather than as
                    // a generic parameter error.
                    return new FetchResult() { IsSuccess = false, Msg = "请输入日程结果。" };
                }

                CmdWrapper cmd = CmdHelper.CommandText<LightScheduleBaseInfo>();
                cmd.FetchType = FetchType.Excute;
                cmd.Parameters = new System.Collections.Generic.List<DbParam>() { 
					CmdHelper.CreateParam("@TypeId", entity.TypeId),
					CmdHelper.CreateParam("@result", entity.Content)
                };

                // Only the result column of the row whose TypeID matches is changed.
                cmd.Text = " UPDATE CRM_ScheduleResult SET result = @result WHERE TypeID = @TypeId";

                return DbContext.Execute(cmd);
            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
