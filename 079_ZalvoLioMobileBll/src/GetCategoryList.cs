/*
 * Builds and runs a permission-filtered query for forum columns for the mobile client, then marks
 * each returned column for the current user. Excute reads an optional column type from the JSON
 * command and turns it into a TypeID prefix. It chooses the SQL shape from two flags: whether the
 * Essence CRM edition is active and whether the user is an administrator. After DbContext.Execute
 * returns the rows, each BbsCategoryInfo gets its audit marker, its add right from RightManager
 * and its clickable flag, and the same FetchResult is returned. Any exception becomes a failed
 * result that carries the message.
 */
using ZalvoLio.Mobile.Map;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
/************手机版*******************/
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness;
using BbsCategoryInfo = ZalvoLio.Mobile.Model.BbsCategoryInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取栏目列表
    /// </summary>
    public class GetCategoryList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmds = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                string parentId = string.Empty;
                if (cmds.Parameters.ContainsKey("parentId") && !string.IsNullOrWhiteSpace(cmds.Parameters["parentId"].ToString()))
                {
                    parentId = cmds.Parameters["parentId"].ToString();
                }
                string columnType = string.Empty;
                if (cmds.Parameters.ContainsKey("columType") && !string.IsNullOrWhiteSpace(cmds.Parameters["columType"].ToString()))
                {
                    // Read with "as", so a value that is not a string leaves columnType null and no
                    // prefix filter is chosen.
                    columnType = cmds.Parameters["columType"] as string;
                }
                bool isESCRM = ModuleValidateManager.Instance.IsEssenceCRM;
                bool isAdmin = CurrentUser.IsAdmin;

                string filterSql = "";
                // The client values "1", "2" and "3" map to a LIKE prefix on TypeID; for example
                // "2" keeps only rows whose TypeID begins with 001002.
                if ("1" == columnType)
                {
                    filterSql = " a.[TypeID] LIKE '001001%' ";
                }
                else if ("2" == columnType)
                {
                    filterSql = " a.[TypeID] LIKE '001002%' ";
                }
                else if ("3" == columnType)
                {
                    filterSql = " a.[TypeID] LIKE '001003%' ";
                }
                var cmd = CmdHelper.CommandText<BbsCategoryInfo>();
                // @EmployeeTypeID is bound once and used twice: as the argument to
                // FunCRM_GetEmployeeBBSRigth and, for non-admins, in the ColumnMaster test, so the
                // user's id never enters the SQL text.
                cmd.Parameters = new List<DbParam>() { CmdHelper.CreateParam("@EmployeeTypeID", this.CurrentUser.TypeID) };
                // ISNULL gives a default Right string when the left join finds no right row for a
                // column, so every mapped entity receives a value for it.
                var columns = @"
                                    a.[ID]
                                    ,a.[TypeID]
                                    ,a.[ParentTypeID]
                                    ,a.[SortTypeID]
                                    ,a.[SonNumber]
                                    ,a.[SonCounter]
                                    ,a.[SortOrder]
                                    ,a.[Name]
                                    ,a.[Description]
                                    ,a.[FontColor]
                                    ,a.[ImgFileName]
                                    ,a.[IsSystem]
                                    ,a.[IsNewArticle]
                                    ,a.[ColumnMaster]
                                    ,a.[IsExpand]
                                    ,a.[ColumnStyleID]
                                    ,a.[IsCascade]
                                    ,a.[IsDisableEdit]
                                    ,a.[IsNoCopy]
                                    ,a.[ChannelID]
                                    ,a.[IsAutoOrder]
                                    ,a.[IsAutoAddNews]
                                    ,a.[IsAutoReplNews]
                                    ,a.[FormId]
                                    ,a.[OptionFinish]
                                    ,ISNULL(b.[Right],'00000000000000000000') AS [Right]
                                    ,a.[isIntegral]
                                    ,a.IsEssenceColumn
                                    ,a.NeedAudit
                                    ";
                StringBuilder fromClause=new StringBuilder(512);
                StringBuilder columnAppend = new StringBuilder(512);
                fromClause.Append(@"
                                        [CRM_BbsColumn] AS a 
                                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    ");
                // In the Essence edition the column master's name is joined from CRM_Employee and
                // added after the fixed columns through placeholder {3}.
                if (isESCRM)
                {
                    fromClause.Append(" LEFT JOIN CRM_Employee AS f ON a.ColumnMaster = f.TypeID ");
                    columnAppend.Append(" ,f.Name AS ColumnMasterName");
                }

                StringBuilder sbSql = new StringBuilder(512);

                // Placeholders: {0} is the type filter plus, for non-admins, the right test; {1}
                // the fixed columns; {2} the FROM clause; {3} extra columns; {4} the essence
                // filter. SQL SUBSTRING is 1-based, so a non-admin sees a row when the 5th or 3rd
                // character of its right string is '1' or when they are its ColumnMaster; with no
                // joined right row b.[Right] is null in WHERE, so only the ColumnMaster match can
                // keep it. Example: Essence admin, type "2" gives SELECT TOP 10 ... ,f.Name AS
                // ColumnMasterName FROM ... WHERE a.[TypeID] LIKE '001002%' AND
                // a.IsEssenceColumn=1.
                sbSql.AppendFormat(@"SELECT " + (isESCRM ? " TOP 10 " : "") + " {1} {3} FROM {2} WHERE {0} {4} ",
                    isAdmin ? filterSql : filterSql + " AND (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)", columns,
                    fromClause, columnAppend,
                    isESCRM ? " AND a.IsEssenceColumn=1" : "");
                // The Essence edition sorts by SortOrder alone; otherwise rows sort by SortTypeID
                // first and by SortOrder within equal SortTypeID values.
                if (isESCRM)
                {
                    sbSql.Append(" ORDER BY a.[SortOrder] ");
                }
                else
                {
                    sbSql.Append(" ORDER BY a.[SortTypeID] ASC,a.[SortOrder] ASC ");
                }

                cmd.Text = sbSql.ToString();
                var result = DbContext.Execute(cmd);
                if (result != null && result.Entities.Count > 0)
                {
                    foreach (BbsCategoryInfo category in result.Entities)
                    {
                        // The add right comes from RightManager for each column's TypeID, not from
                        // the Right string the query returned.
                        BbsRightType right = new RightManager(CurrentUser).GetBBSRight(category.TypeID);
                        // The BitVector32 int indexer tests a mask, so rightBits[32768] checks bit
                        // 0x8000.
                        BitVector32 rightBits = new BitVector32((Int32)right);

                        if (category.NeedAudit)
                        {
                            category.Name = category.Name + "[审]";
                        }
                        //发表
                        if (CurrentUser.IsAdmin || rightBits[(int)BbsRightType.Master] || rightBits[(int)BbsRightType.Manage] || rightBits[(int)BbsRightType.CreateArticle])
                        {
                            category.HasAdd = true;
                        }
                        else
                        {
                            category.HasAdd = false;
                        }
                        // Only columns with SonNumber 0, that is with no child columns, are
                        // clickable.
                        if (category.SonNumber == 0)
                        {
                            category.EnableClick = true;
                        }
                        else
                        {
                            category.EnableClick = false;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // A failure in JSON parsing, the query or the right lookups is returned as
                // IsSuccess false with the exception message instead of being thrown.
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
