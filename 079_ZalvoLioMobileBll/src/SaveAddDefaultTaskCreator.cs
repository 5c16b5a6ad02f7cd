/*
 * Holds two commands that call SaveExaminee or RemoveExaminee on TaskAssessScoreManager for an
 * employee. Each takes the first LightEmployeeInfo in the request's Entities, passes its TypeId
 * on, and rejects a request without one with a parameter-error message. Success returns IsSuccess
 * true with no entities, and an exception becomes a failed result with its message.
 */
using ZalvoLio.Business;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    public class SaveAddDefaultTaskCreator : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight<LightEmployeeInfo> cmdObj = JsonConvert.DeserializeObject<CmdLight<LightEmployeeInfo>>(cmdJson);
                // Only the first entity is used, and any further entities in the request are
                // ignored.
                var data = cmdObj.Entities.FirstOrDefault();
                if (data == null)
                {
                    return (new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    });
                }
                (new Business.MyTask.TaskAssessScoreManager(CurrentUser)).SaveExaminee(data.TypeId);
                return (new FetchResult()
                {
                    IsSuccess = true 
                });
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

    /// <summary>
    /// Mirrors SaveAddDefaultTaskCreator but calls RemoveExaminee, with the same validation and
    /// result shape.
    /// </summary>
    public class SaveDeleteDefaultTaskCreator : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight<LightEmployeeInfo> cmdObj = JsonConvert.DeserializeObject<CmdLight<LightEmployeeInfo>>(cmdJson);
                // FirstOrDefault returns null for an empty Entities list, which triggers the
                // parameter-error result below.
                var data = cmdObj.Entities.FirstOrDefault();
                if (data == null)
                {
                    return (new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    });
                }
                (new Business.MyTask.TaskAssessScoreManager(CurrentUser)).RemoveExaminee(data.TypeId);
                return (new FetchResult()
                {
                    IsSuccess = true 
                });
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
