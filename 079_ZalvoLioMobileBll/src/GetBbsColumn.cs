/*
 * Builds the list of BBS columns the current user may see on mobile and marks which ones allow
 * adding a topic. A SQL query joins each column to the user's rights from
 * FunCRM_GetEmployeeBBSRigth, limited to three TypeID prefixes and to rows with SonNumber 0, and
 * non-admins also get a rights filter. Each returned column is then checked again through
 * RightManager to set HasAdd, and the database FetchResult is returned with those changes.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Mobile.Map;
using System.Collections.Specialized;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取栏目列表信息。
    /// </summary>
    public class GetBbsColumn : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
         
                //循环查询当前用户具有管理权及发布权的列表

                #region 取得可通过EmployeeTypeID进行权限管理的栏目（包括授权及个人所属权限）
                var command = CmdHelper.CommandText<Model.BbsCategoryInfo>();
                // The same @EmployeeTypeID parameter feeds both the rights function in the FROM
                // clause and the ColumnMaster comparison in the non-admin filter.
                command.Parameters = new List<DbParam>()
                {
                    CmdHelper.CreateParam("@EmployeeTypeID",CurrentUser.TypeID,DataType.String,ParamDirection.Input,1)
                };

                bool isAdmin = CurrentUser.IsAdmin;

                //选择字段助记
                string columnFields = @"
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

                StringBuilder fromSQL = new StringBuilder(512);
                StringBuilder joinSQL = new StringBuilder(512);
                fromSQL.Append(@"
                                        [CRM_BbsColumn] AS a 
                                        LEFT JOIN FunCRM_GetEmployeeBBSRigth(@EmployeeTypeID) AS b ON a.[TypeID]=b.[ColumnTypeID]
                                    ");
                StringBuilder querySQL = new StringBuilder(512);
                // Placeholders are filled out of order: {1} is the field list, {3} the still-empty
                // join text, {2} the FROM clause and {0} the rights filter. Admins get no filter.
                // Others need the fifth or third character of Right to be '1' (SQL SUBSTRING is
                // 1-based) or must be the column master. When the user has no rights row, the
                // ISNULL default of all zeros makes both character tests fail.
                querySQL.AppendFormat("SELECT {1} {3} FROM {2} WHERE (a.[TypeID] LIKE '001001%' OR a.[TypeID] LIKE '001002%' OR a.[TypeID] LIKE '001003%') AND SonNumber = 0 {0}", isAdmin ? "" : "AND (SUBSTRING(b.[Right],5,1)='1' or SUBSTRING(b.[Right],3,1)='1' or a.ColumnMaster=@EmployeeTypeID)", columnFields, fromSQL, joinSQL);
                querySQL.Append("ORDER BY a.[SortTypeID] ASC,a.[SortOrder] ASC");

                command.Text = querySQL.ToString();
                

                #endregion

                #region 通过解析查询出的所有栏目，返回移动端当前用户具有发布和管理权限的栏目
                FetchResult cs = DbContext.Execute(command);


                //返回管理员或管理权限

                if (cs != null && cs.Entities.Count > 0)
                {
                    // HasAdd is decided per column from RightManager, not from the Right text in
                    // the row. The int indexer of BitVector32 is true only when every bit of the
                    // given mask is set, so each BbsRightType value works as a mask.
                    foreach (Model.BbsCategoryInfo entity in cs.Entities)
                    {
                        var bbsRight = new RightManager(CurrentUser).GetBBSRight(entity.TypeID);//数据管理员，栏目管理员，栏目主管，发布权
                        BitVector32 rightBits = new BitVector32((int)bbsRight);
                        // Columns that need audit get a suffix on their display name, so the
                        // returned Name itself changes.
                        if (entity.NeedAudit) entity.Name = entity.Name + "[审]";

                        if ((CurrentUser.IsAdmin || rightBits[(int)(BbsRightType.Manage)] || rightBits[(int)(BbsRightType.CreateArticle)] || rightBits[(int)(BbsRightType.Master)]))
                        {
                            entity.HasAdd = true;
                        }
                        else 
                        {
                            entity.HasAdd = false;
                        }
                    }
                }

                #endregion
                return cs;
            }
            catch (Exception ex)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }


        }
    }
}
