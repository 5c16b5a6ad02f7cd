/*
 * Marks one schedule item as completed for the current user. The first entity in the command
 * supplies the TypeId, and ScheduleManager.SetCompleted does the work. Every outcome, including
 * exceptions, is returned as a FetchResult rather than thrown.
 */
using System;
using System.Linq;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    public class SaveScheduleComplete : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight<LightScheduleBaseInfo>>(cmdJson);
                var entity = cmd.Entities.FirstOrDefault();
                // A missing entity or a blank TypeId is rejected before any manager is created. A
                // null cmd or Entities throws instead, and the outer catch turns that into a
                // failure.
                if(entity==null || string.IsNullOrWhiteSpace(entity.TypeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
                }
                
                try
                {
                    ScheduleManager man = new ScheduleManager(CurrentUser);
                    man.SetCompleted(entity.TypeId);
                    return new FetchResult() { IsSuccess = true };
                }
                catch(Exception ex)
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
