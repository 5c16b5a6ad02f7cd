/*
 * Lists the reviewers and signers set up for one BBS column as LightEmployeeInfo rows. It runs a
 * single SQL query through DbContext and returns that FetchResult unchanged. A blank columnTypeId
 * fails before any query runs, and exceptions become a failed result with the message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取栏目审签人,1:发布人审核,2:发布后审核。
    /// </summary>
    public class GetBbsCheckAndSign : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string columnTypeId = cmd.Parameters["columnTypeId"] as string;

                if (string.IsNullOrWhiteSpace(columnTypeId))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "栏目编号不能为空。" };
                }

                var cw = CmdHelper.CommandText<LightEmployeeInfo>();
                cw.Parameters = new List<DbParam>() { 
                            CmdHelper.CreateParam("@ColumnTypeId", columnTypeId, DataType.String, ParamDirection.Input, 1)
                        };
                // The first branch takes rows with UserRange 0, whose DataValue is an employee
                // TypeID. The second takes rows with UserRange 1, whose DataValue is a duty
                // TypeID, and expands each duty into its employees through CRM_DutyCoEmployee.
                // Rows with any other UserRange are not returned. UNION ALL keeps duplicates, so
                // an employee listed directly and also through a duty, or through two duties,
                // appears more than once. Style and UserRange come from the column setting row in
                // both branches.
                cw.Text = @"SELECT  a.Style ,
                                a.UserRange ,
                                b.TypeID ,
                                b.Name
                        FROM    CRM_BbsColumnCoEmployee a
                                INNER JOIN dbo.CRM_Employee b ON b.TypeID = a.DataValue
                        WHERE   a.ColumnTypeId = @ColumnTypeId
                                AND a.UserRange = 0
                        UNION ALL
                        SELECT  a.Style ,
                                a.UserRange ,
                                c.TypeID ,
                                c.Name
                        FROM    ( SELECT    b.TypeID ,
                                            b.Name ,
                                            a.Style ,
                                            a.UserRange
                                  FROM      CRM_BbsColumnCoEmployee a
                                            INNER JOIN dbo.CRM_DutyTable b ON b.TypeID = a.DataValue
                                  WHERE     a.ColumnTypeId = @ColumnTypeId
                                            AND a.UserRange = 1
                                ) a
                                INNER JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                INNER JOIN CRM_Employee c ON c.TypeID = b.CoEmployeeTypeID";

                return DbContext.Execute(cw);                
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
