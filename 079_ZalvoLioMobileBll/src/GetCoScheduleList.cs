/*
 * Fetches one page of schedules linked to a main business object and flattens each row into a
 * LightScheduleBaseInfo for the mobile list. The object type and id come from the command
 * parameters, and the DAL query returns a DataTable. The total used for paging is read from that
 * table rather than counted locally.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Bll
{
    public class GetCoScheduleList : BllBase
    {
        /// <summary>
        /// 根据客户获取关联日程
        /// </summary>
        public override FetchResult Excute(string cmdJson)
        {
            var p = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            string mainObjectType = MobileParametersHandle.ReadString(p.Parameters, "MainObjectType");
            string mainObjectID = MobileParametersHandle.ReadString(p.Parameters, "MainObjectID");
            var biz = new BasicObjectManagerDAL();
            // The main type string is parsed to an integer CrmBizObjectType. The query asks for
            // Schedule objects linked to that object, paged by the command's PageIndex and
            // PageSize.
            DataTable objectTable = biz.SelectCoObjectListByObject(CurrentUser.TypeID, (CrmBizObjectType)Convert.ToInt32
                (mainObjectType), mainObjectID, CrmBizObjectType.Schedule, 0,
                p.PageIndex, p.PageSize, string.Empty, null, null, null, true);
            List<object> rs = new List<object>();
            int rowCount = 0;
            if (objectTable != null && objectTable.Rows.Count > 0)
            {
                #region 加入列表
                foreach (DataRow dr in objectTable.Rows)
                {
                    rs.Add(new LightScheduleBaseInfo
                    {
                        Subject = dr["Subject"].ToString(),
                        CreateDate = ((DateTime)dr["CreateDate"]).ToCommonFormat(),
                        CreatorName = dr["CreatorName"].ToString(),
                        Content = string.IsNullOrWhiteSpace(dr["SimpleContent"].ToString()) ? "" : StringExt.ClearHtml(dr["SimpleContent"].ToString()),
                        IsRoutineWork = dr["IsRoutineWork"].ToString() == "1",
                        TypeId = dr["TypeID"].ToString(),
                        Status = dr["Status"].ToString() == "1",
                        HeadPicture = dr["HeadPicture"].ToString()
                    });
                }
                // The total is read from the RowCount column of the first row. A null or empty
                // table leaves it at 0.
                rowCount = Convert.ToInt32(objectTable.Rows[0]["RowCount"].ToString());
                #endregion
            }

            return new FetchResult
            {
                IsSuccess = true,
                Entities = rs,
                RowCount = rowCount
            };

        }

    }
}
