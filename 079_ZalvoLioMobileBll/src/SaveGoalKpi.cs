/*
 * Saves the scores a user gives to the KPIs of a goal. It first checks that a KPI list exists and
 * that the goal's target date has been reached. It then serializes the scores into an XML string:
 * one Root holding one ScoreInfo with the total, and one ScoreItem per KPI in list order. That
 * string goes to the score manager together with the task id, target date, creator, task type,
 * comment and scoring pattern. The Detail and Average patterns mark only the KPI matching
 * NowRightKpiTypeID as scorable, while the other patterns use each item's own right flag.
 * Exceptions come back as a failed result with the message.
 */
using System;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;
using System.Text;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Bll
{
    public class SaveGoalKpi : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmdFt = JsonConvert.DeserializeObject<CmdLight<KpiInfo>>(cmdJson);
                var entity = cmdFt.Entities.FirstOrDefault();
                // Only the first entity is used, and an empty KPI list is rejected before any XML
                // is built.
                if (entity == null || entity.KpiList.Count == 0)
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    };
                }
                // A date later than now rejects the save. A null date skips this check and reaches
                // the save as DateTime.MinValue through Convert.ToDateTime. An empty or blank date
                // also skips it, but the later conversion throws, which ends in a failed result.
                if (!string.IsNullOrWhiteSpace(entity.TargetDate) && Convert.ToDateTime(entity.TargetDate) > DateTime.Now)
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "必须要到目标所在的时间范围才能为目标打分。"
                    };
                }

                //评分明细信息
                var scoreSB = new StringBuilder();
                // Example: with KPIs A and B and NowRightKpiTypeID equal to B, A is written with
                // HaveRight="0" and B with HaveRight="1". Only B's ScoreDetail comes from its
                // ScoreDetail field, while A's repeats its Score. IsDetail is "1" for every item
                // in this branch.
                if (entity.ScorePattern == (int)ScorePatternType.Detail || entity.ScorePattern == (int)ScorePatternType.Average)
                {
                    scoreSB.Append("<Root>");
                    // The total comes from SumScore as sent by the client and is not recomputed
                    // from the items.
                    scoreSB.Append("<ScoreInfo  TotalScore=\"" + entity.SumScore + "\">");
                    for (int i = 0; i < entity.KpiList.Count; i++)
                    {
                        if (entity.KpiList[i].TypeId == entity.NowRightKpiTypeID)
                        {
                            scoreSB.Append(
                                    "<ScoreItem HaveRight=\"1\" ItemId=\"" +
                                     entity.KpiList[i].TypeId +
                                     "\" KPIType=\"" +
                                     entity.KpiList[i].SourceType +
                                     "\" Score=\"" +
                                     entity.KpiList[i].Score +
                                     "\" ScoreDetail=\"" +
                                     entity.KpiList[i].ScoreDetail +
                                     "\" IsDetail=\"1\" />");
                        }
                        else
                        {
                            scoreSB.Append(
                                    "<ScoreItem HaveRight=\"0\" ItemId=\"" +
                                     entity.KpiList[i].TypeId +
                                     "\" KPIType=\"" +
                                     entity.KpiList[i].SourceType +
                                     "\" Score=\"" +
                                     entity.KpiList[i].Score +
                                     "\" ScoreDetail=\"" +
                                     entity.KpiList[i].Score +
                                     "\" IsDetail=\"1\" />");
                        }
                    }
                    scoreSB.Append("</ScoreInfo>");
                    scoreSB.Append("</Root>");
                }
                else
                {
                    scoreSB.Append("<Root>");
                    scoreSB.Append("<ScoreInfo  TotalScore=\"" + entity.SumScore + "\">");
                    for (int i = 0; i < entity.KpiList.Count; i++)
                    {
                        // A HaveScoreRight of -1 defers to IsScorer: true writes 1, and anything
                        // else writes 0. Any other HaveScoreRight value is written as it is. For
                        // example, -1 with IsScorer true gives HaveRight="1", and 0 gives
                        // HaveRight="0" whatever IsScorer is. Items here carry IsDetail="0", and
                        // ScoreDetail repeats Score.
                        scoreSB.Append(
                                    "<ScoreItem HaveRight=\"" +
                                    (entity.KpiList[i].HaveScoreRight == -1 ? (entity.IsScorer == true ? 1 : 0) : entity.KpiList[i].HaveScoreRight) +
                                    "\" ItemId=\"" +
                                     entity.KpiList[i].TypeId +
                                     "\" KPIType=\"" +
                                     entity.KpiList[i].SourceType +
                                     "\" Score=\"" +
                                     entity.KpiList[i].Score +
                                     "\" ScoreDetail=\"" +
                                     entity.KpiList[i].Score +
                                     "\" IsDetail=\"0\" />");
                    }
                    scoreSB.Append("</ScoreInfo>");
                    scoreSB.Append("</Root>");
                }
                // A null or blank task id is normalized to an empty string before it is passed on.
                if (string.IsNullOrWhiteSpace(entity.TaskTypeId))
                {
                    entity.TaskTypeId = "";
                }

                // The per-KPI scores travel only inside the XML string. ScorePattern is cast to
                // its enum, and the entity's TypeId is passed last.
                new TaskAssessScoreManager(CurrentUser).
                    SaveKPIScore(
                    entity.TaskTypeId,
                    Convert.ToDateTime(entity.TargetDate),
                    entity.TaskCreatorTypeId,
                    (TaskType)entity.TaskType.Value,
                    scoreSB.ToString(),
                    entity.Comment,
                    (ScorePatternType)entity.ScorePattern,
                    entity.TypeId);

                return new FetchResult()
                {
                    IsSuccess = true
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
