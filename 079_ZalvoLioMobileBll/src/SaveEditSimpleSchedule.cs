/*
 * Updates a schedule's text from a mobile request. The first entity's TypeId and Content, plus the
 * current user as editor, are bound as parameters to an UPDATE on CRM_Schedule. That statement
 * runs through DbContext, whose result is returned directly, and any exception becomes a failed
 * result carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Bll
{
	public class SaveEditSimpleSchedule : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
			try
			{
				var entity = JsonConvert.DeserializeObject<CmdLight<ScheduleBaseInfo>>(cmdJson).Entities.FirstOrDefault();
				if (entity == null)
				{
					return new FetchResult(){ IsSuccess = false, Msg = "参数错误。"};
				}

				try
				{
                    CmdWrapper cmd = CmdHelper.CommandText<LightScheduleBaseInfo>();
					cmd.FetchType = FetchType.Excute;
					cmd.Parameters = new System.Collections.Generic.List<DbParam>() { 
                        CmdHelper.CreateParam("@TypeId", entity.TypeId),
					    CmdHelper.CreateParam("@Content", entity.Content),
					    CmdHelper.CreateParam("@EditorTypeID", base.CurrentUser.TypeID)
                    };

                    // Content is written to both Content and SimpleContent, and the modify date
                    // comes from the database server's getdate().
                    cmd.Text = " UPDATE [CRM_Schedule] set Content = @Content,SimpleContent = @Content,EditorTypeID = @EditorTypeID,ModifyDate = getdate() WHERE TypeID=@TypeId";

                    return DbContext.Execute(cmd);
				}
				catch (Exception ex)
				{
					return new FetchResult() { IsSuccess = false, Msg = ex.Message };
				}
			}
			catch (Exception ex)
			{
				return new FetchResult() { IsSuccess = false, Msg = ex.Message };
			}

        }
    }
}
