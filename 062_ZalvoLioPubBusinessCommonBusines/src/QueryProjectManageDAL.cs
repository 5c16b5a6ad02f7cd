/*
 * Reads and writes CRM query projects and customer import projects through DbInstance, returning a
 * DataRow, a DataTable or the integer @ErrorCode that a stored procedure or SQL batch sets. The
 * save methods first turn a list of field mappings or query conditions into a <Root> XML string,
 * escaping values with XmlAttr and XmlCData. They then pass that string as @FieldXML to a stored
 * procedure in a single call. Every public method has the same shape: build a command, bind
 * parameters, execute, then translate failures. CrmCustomException is rethrown as is, while
 * DbException and any other exception are logged and rethrown as ProgramException carrying only
 * the message. The class keeps no fields of its own, so its methods do not depend on being called
 * in any particular order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{

    /// <summary>
    /// 提供查询项目一些对象方法的实现
    /// </summary>
    public class QueryProjectManageDAL : CrmDalBase
    {
        #region 客户导入方法

        /// <summary>
        /// 修改导入保存到数据库中
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public int UpdateImportProject(int projectId, List<CustomerMapInfo> mapInfo)
        {
            // The order of the catch blocks below matters: CrmCustomException is listed first so
            // that it passes through unchanged instead of being logged and wrapped by the general
            // Exception handler. The same three-handler pattern repeats in every public method of
            // this class.
            try
            {
                // With a null list, or one where every ExcelCol is blank, the document stays an
                // empty <Root></Root> pair, and it is still sent to the procedure.
                StringBuilder fieldXml = new StringBuilder();
                fieldXml.AppendLine("<Root>");
                if (mapInfo != null)
                {
                    foreach (var info in mapInfo)
                    {
                        // Entries whose ExcelCol is null or empty are left out, so a mapping with
                        // no Excel column never reaches the procedure.
                        if (!string.IsNullOrEmpty(info.ExcelCol))
                        {
                            // Both values go through XmlAttr so that quotes and angle brackets
                            // cannot break the attribute; for example, TagObjectName "Name" with
                            // ExcelCol "A" yields <Field TagObjectName="Name"
                            // ExcelCol="A"></Field>.
                            fieldXml.AppendFormat("<Field TagObjectName=\"{0}\" ExcelCol=\"{1}\">", XmlAttr(info.TagObjectName), XmlAttr(info.ExcelCol));
                            fieldXml.Append("</Field>");
                        }
                    }
                }
                fieldXml.AppendLine("</Root>");

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ImportProjectUpdate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@importProjectId", DbType.String, projectId);
                    DbInstance.AddInParameter(dbCommand, "@FieldXML", DbType.String, fieldXml.ToString());
                    // The output parameter is a 4-byte Int32, and it is read only after
                    // ExecuteNonQuery returns, because that is when output values are filled in.
                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);


                    // The return value is whatever code spCRM_ImportProjectUpdate assigns to
                    // @ErrorCode; this method passes it through without interpreting it.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrorCode"));
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                // Only the message text goes into ProgramException; the full exception, stack
                // trace included, is written to the log alone, prefixed by the localized
                // data-access label.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as an error while building the XML or converting the
                // output value, is logged under the unknown-error label and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改客户导入项目
        /// </summary>
        /// <param name="model">实体</param>
        /// <returns></returns>
        public int UpdateImportProject(CRM_ImportProjectInfo model)
        {
            try
            {
                // The name check excludes the project's own row, so saving project 5 under its
                // current name succeeds. Renaming it to a name already used by project 7 sets -1
                // and leaves the row untouched.
                string sql = @"
                                IF EXISTS(SELECT 1 FROM [dbo].[CRM_ImportProject] WHERE [Name]=@Name AND [ID]<>@importProjectId)
                                BEGIN
	                                SET @ErrorCode = -1
                                END
                                ELSE
                                BEGIN
	                                UPDATE [dbo].[CRM_ImportProject] SET [Name]=@Name,[Description] = @Description WHERE [ID]=@importProjectId
	                                SET @ErrorCode = 1
                                END
                            ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@importProjectId", DbType.String, model.ID);
                    DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, model.Name);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, model.Description);
                    // @ErrorCode is set by the batch itself, not by a procedure, so -1 and 1 are
                    // the only values it can return.
                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);


                    // Because the UPDATE's row count is not checked, an ID that matches no row
                    // still reports 1.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrorCode"));
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 导入保存到数据库中
        /// </summary>
        /// <returns></returns>
        public int InsertImportProject(CRM_ImportProjectInfo model, List<CustomerMapInfo> mapInfo)
        {
            // 执行插入记录的操作
            try
            {
                // Builds the same mapping XML as the projectId overload of UpdateImportProject:
                // entries with a blank ExcelCol are skipped, and every value is escaped.
                StringBuilder fieldXml = new StringBuilder();
                fieldXml.AppendLine("<Root>");
                if (mapInfo != null)
                {
                    foreach (var info in mapInfo)
                    {
                        if (!string.IsNullOrEmpty(info.ExcelCol))
                        {
                            fieldXml.AppendFormat("<Field TagObjectName=\"{0}\" ExcelCol=\"{1}\">", XmlAttr(info.TagObjectName), XmlAttr(info.ExcelCol));
                            fieldXml.Append("</Field>");
                        }
                    }
                }
                fieldXml.AppendLine("</Root>");

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_ImportProjectAdd"))
                {
                    // The project's fields and the mapping XML reach spCRM_ImportProjectAdd in one
                    // call; how and in what order they are stored is decided by the procedure.
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, model.CoObject);
                    DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, model.CoObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, model.Name);
                    DbInstance.AddInParameter(dbCommand, "@CreateTypeId", DbType.String, model.CreateTypeId);
                    DbInstance.AddInParameter(dbCommand, "@CreateDate", DbType.String, model.CreateDate);
                    DbInstance.AddInParameter(dbCommand, "@Description", DbType.String, model.Description);
                    DbInstance.AddInParameter(dbCommand, "@FieldXML", DbType.String, fieldXml.ToString());

                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);


                    // Returns the procedure's @ErrorCode unchanged, the same way the update
                    // methods do.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrorCode"));
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 选择项目

        /// <summary>
        /// 根据项目ID获取项目信息
        /// </summary>
        /// <param name="projectid"></param>
        /// <returns></returns>
        public DataRow SelectProject(int projectid)
        {
            try
            {
                // SELECT * returns every column of CRM_QueryProject, so callers read fields from
                // the row by column name.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT * FROM dbo.CRM_QueryProject WHERE ID=@projectid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@projectid", DbType.Int32, projectid);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // A missing ID returns null rather than throwing, so callers must test for
                    // null before reading columns. If several rows matched, only the first would
                    // be returned.
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据Id获取导入项目信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataRow SelectImportProject(int id)
        {
            try
            {
                // Same lookup as SelectProject, but against CRM_ImportProject; it likewise returns
                // null when the ID is not found.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT * FROM dbo.CRM_ImportProject WHERE ID=@id"))
                {
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据所属者和项目类型获取项目列表
        /// </summary>
        /// <param name="owner">所属者</param>
        /// <param name="projecttype">项目类型</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        public DataTable SelectProjects(string owner, CrmBizObjectType projecttype, string template = "")
        {
            try
            {
                // The template filter is added only when template is not blank. For example,
                // template "2" appends "and Template=@Template" after the ProjectType test, while
                // "" or "  " returns projects of every template.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(string.Format
                    (@"
                    SELECT  ID ,
                            ProjectName ,
                            ProjectType ,
                            Expression
                    FROM    dbo.CRM_QueryProject
                    WHERE   Owner = @Owner
                            AND ProjectType = @ProjectType {0}
                    ORDER BY ID DESC
                ", string.IsNullOrWhiteSpace(template) ? "" : " and Template=@Template")))
                {
                    DbInstance.AddInParameter(dbCommand, "@Owner", DbType.String, owner);
                    // The enum is bound as Int32, so it is compared against ProjectType by its
                    // numeric value.
                    DbInstance.AddInParameter(dbCommand, "@ProjectType", DbType.Int32, projecttype);
                    // The parameter is bound in both cases; whether the query uses it depends only
                    // on whether the clause above was added.
                    DbInstance.AddInParameter(dbCommand, "@Template", DbType.String, template);
                    // Rows come back newest first because of ORDER BY ID DESC.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断目标项目是否为当前人员创建
        /// </summary>
        /// <returns></returns>
        public string IsCreateBycurrtUser(int id)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                    SELECT  *
                    FROM    dbo.CRM_ImportProject
                    WHERE   ID = @ID
                    ORDER BY ID DESC
                "))
                {
                    // ID is the primary lookup key here, so the ORDER BY in the query affects
                    // nothing unless duplicate IDs exist.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Returns the creator's CreateTypeId as text. A NULL column also comes
                        // back as an empty string, because DBNull.ToString returns an empty
                        // string.
                        return ds.Tables[0].Rows[0]["CreateTypeId"].ToString();
                    }
                    else
                    {
                        // A missing project also returns an empty string, so callers cannot tell
                        // it apart from a project whose CreateTypeId is NULL.
                        return "";
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据交互对象类型获取导入项目
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <param name="rightLst"></param>
        /// <returns></returns>
        public DataTable SelectImportProjects(string userid, string CoObjectTypeID, List<string> rightLst)
        {
            try
            {
                // Builds one placeholder per entry in the rights list; for example, two entries
                // give @typeID0 and @typeID1, which are joined into "@typeID0,@typeID1" for the IN
                // list. A null rightLst fails here and is wrapped as ProgramException.
                List<string> rightParamList = new List<string>();
                for (int i = 0; i < rightLst.Count; i++)
                {
                    rightParamList.Add(string.Format("@typeID{0}", i));
                }
                // Four queries are chosen by two tests: whether userid is blank, which means no
                // creator filter, and whether CoObjectTypeID is empty, which means the rights list
                // filters the object type instead.
                if (string.IsNullOrWhiteSpace(userid))
                {
                    if (string.IsNullOrEmpty(CoObjectTypeID))
                    {
                        // With no creator and no type, an empty rights list adds no WHERE clause
                        // at all and returns every import project. A non-empty list restricts the
                        // object type to the listed IDs.
                        string sql = string.Format(@"
                            SELECT  a.ID ,
                                    a.CoObject ,
                                    a.CoObjectTypeID ,
                                    a.Name,
                                    a.CreateTypeId,
                                    a.CreateDate,
                                    a.Description,
                                    b.Name as CreateName,style.name as StyleName
                            FROM    dbo.CRM_ImportProject as a
                            INNER JOIN [dbo].[CRM_Employee] AS b ON a.[CreateTypeId] = b.[TypeID]
                            INNER JOIN [dbo].[crm_interunitstyle] AS style ON a.coobjecttypeid = style.[TypeID]
                            {0}
                            ORDER BY a.ID DESC
                        ", rightLst.Count > 0 ? (" WHERE a.CoObjectTypeID in (" + string.Join(",", rightParamList) + ")") : "");
                        // In all four queries, the inner joins drop any project whose creator has
                        // no CRM_Employee row or whose type has no crm_interunitstyle row.
                        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                        {
                            for (int i = 0; i < rightLst.Count; i++)
                            {
                                // Parameters are added in the same index order used for the
                                // placeholders, so each rightLst[i] lines up with typeID{i}.
                                DbInstance.AddInParameter(dbCommand, string.Format("typeID{0}", i), DbType.String, rightLst[i]);
                            }

                            return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                        }
                    }
                    else
                    {
                        // When a specific CoObjectTypeID is given, rightLst is not used; only that
                        // single type is matched.
                        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                            SELECT  a.ID ,
                                    a.CoObject ,
                                    a.CoObjectTypeID ,
                                    a.Name,
                                    a.CreateTypeId,
                                    a.CreateDate,
                                    a.Description,
                                    b.Name as CreateName,style.name as StyleName
                            FROM    dbo.CRM_ImportProject as a
                            INNER JOIN [dbo].[CRM_Employee] AS b ON a.[CreateTypeId] = b.[TypeID]
                            INNER JOIN [dbo].[crm_interunitstyle] AS style ON a.coobjecttypeid = style.[TypeID]
                            WHERE   
                                     a.CoObjectTypeID = @CoObjectTypeID 
                            ORDER BY a.ID DESC
                        "))
                        {
                            DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, CoObjectTypeID);

                            return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                        }
                    }
                }
                else
                {

                    // Same split as the branch above, but every query also requires a.CreateTypeId
                    // to equal the given userid.
                    if (string.IsNullOrEmpty(CoObjectTypeID))
                    {
                        // Projects are limited to the given creator, and further to the rights
                        // list when it is not empty.
                        string sql = string.Format(@"
                            SELECT  a.ID ,
                                    a.CoObject ,
                                    a.CoObjectTypeID ,
                                    a.Name,
                                    a.CreateTypeId,
                                    a.CreateDate,
                                    a.Description,
                                    b.Name as CreateName,style.name as StyleName
                            FROM    dbo.CRM_ImportProject as a
                            INNER JOIN [dbo].[CRM_Employee] AS b ON a.[CreateTypeId] = b.[TypeID]
                            INNER JOIN [dbo].[crm_interunitstyle] AS style ON a.coobjecttypeid = style.[TypeID]
                            WHERE   a.CreateTypeId = @userid {0}
                            ORDER BY a.ID DESC
                        ", rightLst.Count > 0 ? (" AND a.CoObjectTypeID in (" + string.Join(",", rightParamList) + ")") : "");
                        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                        {
                            for (int i = 0; i < rightLst.Count; i++)
                            {
                                DbInstance.AddInParameter(dbCommand, string.Format("typeID{0}", i), DbType.String, rightLst[i]);
                            }
                            // @userid is bound after the rights parameters; the command matches
                            // parameters by name, so the order in which they are added does not
                            // affect the SQL.
                            DbInstance.AddInParameter(dbCommand, "@userid", DbType.String, userid);

                            return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                        }
                    }
                    else
                    {
                        // Both filters apply together here, and, as in the other single-type
                        // branch, the rights list is ignored.
                        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                            SELECT  a.ID ,
                                    a.CoObject ,
                                    a.CoObjectTypeID ,
                                    a.Name,
                                    a.CreateTypeId,
                                    a.CreateDate,
                                    a.Description,
                                    b.Name as CreateName,style.name as StyleName
                            FROM    dbo.CRM_ImportProject as a
                            INNER JOIN [dbo].[CRM_Employee] AS b ON a.[CreateTypeId] = b.[TypeID]
                            INNER JOIN [dbo].[crm_interunitstyle] AS style ON a.coobjecttypeid = style.[TypeID]
                            WHERE   a.CreateTypeId = @userid
                                    AND a.CoObjectTypeID = @CoObjectTypeID 
                            ORDER BY a.ID DESC
                        "))
                        {
                            DbInstance.AddInParameter(dbCommand, "@userid", DbType.String, userid);
                            DbInstance.AddInParameter(dbCommand, "@CoObjectTypeID", DbType.String, CoObjectTypeID);

                            return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                        }
                    }
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询项目字段

        /// <summary>
        /// 获取查询项目字段
        /// </summary>
        /// <param name="projectid">项目ID</param>
        /// <returns></returns>
        public DataTable SelectProjectFields(int projectid)
        {
            try
            {
                // IsDynamic is 0 when FieldName matches a CoTableField in
                // CRM_ConstDefineCusSetting or is 'Label' or 'add', and 1 otherwise. For example,
                // a field with no matching setting row comes back as 1.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT *,(CASE WHEN EXISTS(SELECT 1 FROM dbo.CRM_ConstDefineCusSetting WHERE CoTableField=FieldName) THEN 0 when FieldName='Label' or FieldName='add' then 0 ELSE 1 END) AS IsDynamic FROM dbo.CRM_QueryProjectFields WHERE ProjectID=@projectid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@projectid", DbType.Int32, projectid);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客户手动导入页面获取数据
        /// </summary>
        public DataTable SelectImportProjectDetailByImportProjectTypeId(int ImportProjectTypeId)
        {
            try
            {
                // Returns every detail row for the given import project ID, or an empty table when
                // there are none.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand("select * from CRM_ImportProjectDetail  where ImportProjectTypeId=@ImportProjectTypeId"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ImportProjectTypeId", DbType.Int32, ImportProjectTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 项目管理方法

        /// <summary>
        /// 保存查询项目信息
        /// </summary>
        /// <param name="model"></param>
        public int Insert(QueryProjectInfo model)
        {
            // 执行插入记录的操作
            try
            {
                // Unlike the import mappings, every condition is written, with no entries skipped;
                // a null ConditionList gives an empty <Root>.
                StringBuilder fieldXml = new StringBuilder();
                fieldXml.AppendLine("<Root>");
                if (model.ConditionList != null)
                {
                    foreach (var info in model.ConditionList)
                    {
                        // The format indexes are not in attribute order: {4} fills FieldShowName,
                        // while {1} to {3} fill JoinSymbol, LeftBracket and RightBracket.
                        fieldXml.AppendFormat("<Field FieldName=\"{0}\" FieldShowName=\"{4}\"  JoinSymbol=\"{1}\" LeftBracket=\"{2}\" RightBracket=\"{3}\">"
                            , XmlAttr(info.FieldName), XmlAttr(info.JoinSymbol), XmlAttr(info.LeftBracket), XmlAttr(info.RightBracket), XmlAttr(info.FieldShowName));
                        // The free-text parts go into CDATA sections, so characters such as < and
                        // & are kept literally; XmlCData only has to split any "]]>" inside them.
                        fieldXml.AppendFormat("<Condition><![CDATA[{0}]]></Condition>", XmlCData(info.Condition));
                        fieldXml.AppendFormat("<Value><![CDATA[{0}]]></Value>", XmlCData(info.Value));
                        fieldXml.AppendFormat("<ShowValue><![CDATA[{0}]]></ShowValue>", XmlCData(info.ShowValue));
                        fieldXml.AppendFormat("<MaxValue><![CDATA[{0}]]></MaxValue>", XmlCData(info.MaxValue));
                        fieldXml.Append("</Field>");
                    }
                }
                fieldXml.AppendLine("</Root>");

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_QueryProjectAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ProjectID", DbType.Int32, model.ProjectID);
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, model.Style);                    
                    // A null Template is sent as 1.
                    DbInstance.AddInParameter(dbCommand, "@Template", DbType.Int32, model.Template.HasValue ? model.Template.Value : 1);
                    DbInstance.AddInParameter(dbCommand, "@ProjectType", DbType.Int32, model.ProjectType);
                    DbInstance.AddInParameter(dbCommand, "@ProjectName", DbType.String, model.ProjectName);
                    DbInstance.AddInParameter(dbCommand, "@Expression", DbType.String, model.Expression);
                    DbInstance.AddInParameter(dbCommand, "@Owner", DbType.String, model.Owner);
                    DbInstance.AddInParameter(dbCommand, "@FieldXML", DbType.String, fieldXml.ToString());

                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);


                    // Returns the @ErrorCode that spCRM_QueryProjectAdd sets, unchanged.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrorCode"));
                }

            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除客户导入项目
        /// </summary>
        /// <param name="projectids"></param>
        public void DeleteImportProject(params int[] projectids)
        {
            try
            {
                // The IDs are ints, so the joined IN list holds only digits and commas. For
                // example, {3, 9} produces IN(3,9). An empty array produces IN(), which SQL Server
                // rejects as a syntax error, and the error surfaces as ProgramException.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(string.Format(@"
                    DELETE dbo.CRM_ImportProject WHERE ID IN({0});
		            DELETE dbo.CRM_ImportProjectDetail WHERE ImportProjectTypeId IN({0});", string.Join(",", projectids))))
                {
                    // One batch deletes both the import projects and their detail rows, which are
                    // matched by ImportProjectTypeId.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="projectids"></param>
        public void DeleteProject(params int[] projectids)
        {
            try
            {
                // Same pattern as DeleteImportProject, removing the query projects together with
                // their CRM_QueryProjectFields rows.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(string.Format(@"
                    DELETE dbo.CRM_QueryProject WHERE ID IN({0});
		            DELETE dbo.CRM_QueryProjectFields WHERE ProjectID IN({0});", string.Join(",", projectids))))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                // 不需要再次处理的错误，抛给上层方法
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Makes a value usable inside a double-quoted XML attribute.
        /// </summary>
        private static string XmlAttr(object value)
        {
            // Convert.ToString turns null into an empty string. SecurityElement.Escape then
            // replaces <, >, &, " and ' with entities, so "A&B" becomes "A&amp;B".
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Makes text usable inside a CDATA section that the caller has already opened.
        /// </summary>
        private static string XmlCData(object value)
        {
            // Any "]]>" is split across two CDATA sections. For example, "a]]>b" becomes
            // "a]]]]><![CDATA[>b", which the parser reads back as "a]]" followed by ">b", giving
            // the original text.
            return Convert.ToString(value).Replace("]]>", "]]]]><![CDATA[>");
        }
    }
}
