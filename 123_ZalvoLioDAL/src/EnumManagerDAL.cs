/*
 * Reads and writes rows of configurable lookup ("enum") tables, plus one query for contact groups.
 * Each enum method takes a DynamicEnumDatabaseInfo and builds SQL text from its table, ID, name,
 * order and extra field names. Item values are bound as parameters through DbInstance. Select
 * methods return the first table of the result set, and write methods run as non-queries.
 * GetSqlFieldList and GetSqlFieldName bracket the column names. Every public method rethrows
 * CrmCustomException unchanged, logs other failures with a localized prefix and rethrows them as
 * ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
  public class EnumManagerDAL:CrmDalBase
  {

    #region 枚举表基本操作
    /// <summary>
    /// 获得表中所有枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <returns></returns>
    public DataTable SelectList(DynamicEnumDatabaseInfo dbInfo)
    {
      // The filter text is inserted verbatim after "where", and OrderByString is appended as is,
      // so it must carry its own "order by" keyword. With table "Dept", filter "IsDeleted=0" and
      // OrderByString "order by [Sort]", the result is "select [ID],[Name],[Sort] from [Dept]
      // where IsDeleted=0 order by [Sort]". TableName gets brackets added, so it must be given
      // without them.
      string sql = string.Format("select {0} from [{1}] {2} {3}", GetSqlFieldList(dbInfo), dbInfo.TableName,
        string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "where " + dbInfo.AnnexQueryFilter,
        string.IsNullOrEmpty(dbInfo.OrderByString) ? "" : dbInfo.OrderByString);

      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          // Only the first table of the returned DataSet is handed back; an empty match gives a
          // table with columns and no rows.
          return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
        }
      }
      catch (CrmCustomException)
      {
        // This handler comes before the general Exception one so that custom exceptions pass
        // through unchanged instead of being logged and rewrapped.
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        // The wrapper keeps only the message; the full exception text, with its stack trace,
        // survives only in the log entry written above.
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 通过ID查找枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="enumId"></param>
    /// <returns></returns>
    public DataTable SelectItemById(DynamicEnumDatabaseInfo dbInfo, string enumId)
    {
      // Here the optional filter is joined with "and" because the ID condition already opened the
      // where clause.
      string sql = string.Format("select {0} from [{1}] where [{2}]=@ID {3}", GetSqlFieldList(dbInfo), dbInfo.TableName, dbInfo.IDField,
        string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);

      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          // For auto-increment IDs the string is converted first, so "12" binds as integer 12. A
          // non-numeric value throws FormatException, which the general handler turns into a
          // ProgramException.
          if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
          {
            DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, Convert.ToInt32(enumId));
          }
          else //所有非int32的都用string
          {
            DbInstance.AddInParameter(dbCommand, "ID", DbType.String, enumId);
          }
          return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 通过名称查找枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="enumname"></param>
    /// <returns></returns>
    public DataTable SelectItemByName(DynamicEnumDatabaseInfo dbInfo, string enumname)
    {
      // Matches the name column exactly against the parameter, still restricted by the optional
      // filter.
      string sql = string.Format("select {0} from [{1}] where [{2}]=@Name {3}", GetSqlFieldList(dbInfo), dbInfo.TableName, dbInfo.NameField,
        string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);

      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          DbInstance.AddInParameter(dbCommand, "Name", DbType.String, enumname);
          return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 通过名称查找枚举项且排除自己
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="enumname"></param>
    /// <param name="oldname"></param>
    /// <returns></returns>
    public DataTable SelectItemByNameAndExcludeSelf(DynamicEnumDatabaseInfo dbInfo, string enumname, string oldname)
    {
      // A row must equal the new name and differ from the old one. So when both names are the
      // same, no rows come back. When they differ, the result is what SelectItemByName returns for
      // the new name.
      string sql = string.Format("select {0} from [{1}] where [{2}]=@Name and [{2}]<>@OldName {3}", GetSqlFieldList(dbInfo), dbInfo.TableName, dbInfo.NameField,
        string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);


      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          DbInstance.AddInParameter(dbCommand, "Name", DbType.String, enumname);
          DbInstance.AddInParameter(dbCommand, "OldName", DbType.String, oldname);
          return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 通过ID删除枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="enumIds"></param>
    public void DeleteItemById(DynamicEnumDatabaseInfo dbInfo, List<string> enumIds)
    {
      // Builds one placeholder per ID, so three IDs give "@ID0,@ID1,@ID2"; the comma is skipped
      // after the last entry.
      StringBuilder strb = new StringBuilder();
      for (int i = 0; i < enumIds.Count; i++)
      {
        strb.Append("@ID");
        strb.Append(i);
        if (i < enumIds.Count - 1)
        {
          strb.Append(",");
        }
      }

      // The placeholders go into an "in" list. The parameters bound below use the same "ID"+index
      // names, so both loops must keep the same order and count.
      string sql = string.Format("delete from {0} where [{1}] in ({2})", dbInfo.TableName, dbInfo.IDField, strb.ToString());

      try
      {
        using (DbConnection conn = DbInstance.CreateConnection())
        {
          conn.Open();
          // The delete and all relation statements share this transaction, so they either commit
          // together or roll back together.
          DbTransaction trans = conn.BeginTransaction();
          try
          {
            DbCommand deleteCommand = DbInstance.GetSqlStringCommand(sql);
            for (int i = 0; i < enumIds.Count; i++)
            {
              if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
              {
                // Each ID is typed the same way as in SelectItemById: converted to Int32 for
                // auto-increment columns, otherwise passed as a string.
                DbInstance.AddInParameter(deleteCommand, "ID" + i, DbType.Int32, Convert.ToInt32(enumIds[i]));
              }
              else
              {
                DbInstance.AddInParameter(deleteCommand, "ID" + i, DbType.String, enumIds[i]);
              }
            }
            DbInstance.ExecuteNonQuery(deleteCommand, trans);
            //有关联关系
            if (dbInfo.RemoveRelationAction != null && dbInfo.RemoveRelationAction.Count > 0)
            {
              // Each RemoveRelationAction entry is a composite format string whose {0} receives
              // one ID. Every statement runs once per ID, so two statements and three IDs execute
              // six commands.
              foreach (string sqlsentence in dbInfo.RemoveRelationAction)
              {
                foreach (string id in enumIds)
                {
                  object relationId;
                  if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                  {
                    relationId = Convert.ToInt32(id);
                  }
                  else
                  {
                    // String IDs have single quotes doubled so they can sit inside a quoted SQL
                    // literal in the format string; "O'Brien" becomes "O''Brien".
                    relationId = id == null ? null : id.Replace("'", "''");
                  }
                  string sqlStatement = string.Format(sqlsentence, relationId);
                  DbInstance.ExecuteNonQuery(DbInstance.GetSqlStringCommand(sqlStatement), trans);
                }
              }
            }
            // Commit happens only after the delete and every relation statement have succeeded.
            trans.Commit();
          }
          catch (DbException dbEx)
          {
            // The rollback undoes the delete as well as any relation statements already run, and
            // then the error is logged and wrapped.
            trans.Rollback();
            Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
            throw new ProgramException(dbEx.Message);
          }
          catch (Exception ex)
          {
            trans.Rollback();
            Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
            throw new ProgramException(ex.Message);
          }
          finally
          {
            // Closes the connection on both success and failure; the enclosing using also disposes
            // it.
            conn.Close();
          }
        }
      }
      catch (CrmCustomException)
      {
        // The outer handlers receive errors raised outside the inner try, such as a failure to
        // open the connection or to begin the transaction.
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }

    }

    /// <summary>
    /// 更新枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="o"></param>
    public void Update(DynamicEnumDatabaseInfo dbInfo, EnumItemInfo o)
    {

      // Produces the extra "set" pairs from Params in enumeration order. For Params {Code:"A1",
      // Remark:"x"} the text is ",[Code]=@P0,[Remark]=@P1". The index of each value in paramValues
      // matches its @P number.
      StringBuilder strb = new StringBuilder(20);
      List<string> paramValues = new List<string>();
      if (o.Params != null)
      {
        strb.Append(",");
        foreach (KeyValuePair<string, string> pair in o.Params)
        {
          strb.Append(GetSqlFieldName(pair.Key));
          strb.Append("=@P");
          strb.Append(paramValues.Count);
          strb.Append(",");
          paramValues.Add(pair.Value);
        }
        if (strb.Length > 0)
        {
          // Drops the trailing comma. With a non-null but empty Params, the builder holds only the
          // leading comma, which is removed here, leaving an empty string.
          strb.Remove(strb.Length - 1, 1);
        }
      }

      // The ID column is used only in the where clause, so the name and the extra fields can
      // change but the ID cannot.
      string sql = string.Format("update [{0}] set [{1}]=@Name{2} where [{3}]=@ID",
        dbInfo.TableName, dbInfo.NameField, strb.ToString(), dbInfo.IDField);

      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
          {
            DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, Convert.ToInt32(o.ID));
          }
          else //所有非int32的都用string
          {
            DbInstance.AddInParameter(dbCommand, "ID", DbType.String, o.ID);
          }
          DbInstance.AddInParameter(dbCommand, "Name", DbType.String, o.Name);
          for (int i = 0; i < paramValues.Count; i++)
          {
            // Extra field values are always bound as strings, whatever the column type; the
            // database converts them.
            DbInstance.AddInParameter(dbCommand, "P" + i, DbType.String, paramValues[i]);
          }
          DbInstance.ExecuteNonQuery(dbCommand);
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 插入枚举项
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="o"></param>
    public void Insert(DynamicEnumDatabaseInfo dbInfo, EnumItemInfo o)
    {
      // Two parallel builders keep column names and placeholders in the same order. For Params
      // {Code:"A1"} they become ",[Code]" and ",@P0". An empty Params leaves both empty once the
      // trailing comma is removed.
      StringBuilder strbFields = new StringBuilder(20);
      StringBuilder strbParams = new StringBuilder(20);
      List<string> paramValues = new List<string>();
      if (o.Params != null)
      {
        strbFields.Append(",");
        strbParams.Append(",");
        foreach (KeyValuePair<string, string> pair in o.Params)
        {
          strbFields.Append(GetSqlFieldName(pair.Key));
          strbFields.Append(",");
          strbParams.Append("@P");
          strbParams.Append(paramValues.Count);
          strbParams.Append(",");
          paramValues.Add(pair.Value);
        }
        if (strbFields.Length > 0)
        {
          strbFields.Remove(strbFields.Length - 1, 1);
        }
        if (strbParams.Length > 0)
        {
          strbParams.Remove(strbParams.Length - 1, 1);
        }
      }

      // No ID value is inserted, so the database or the appended statement must supply it.
      string sql = string.Format("insert into [{0}] ([{1}]{2}) values(@Name{3});",
        dbInfo.TableName, dbInfo.NameField, strbFields.ToString(), strbParams.ToString());


      //如果是枚举类型的ID，则ID由数据库自动生成
      if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.StringTypeID)
      {
        // For string IDs, TypeIDSql is appended after the semicolon as a further statement in the
        // same command text, so it runs in the same batch with the same parameters. It is skipped
        // when blank.
        if (!string.IsNullOrWhiteSpace(dbInfo.TypeIDSql))
        {
          sql += dbInfo.TypeIDSql;
        }
      }


      try
      {
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
        {
          DbInstance.AddInParameter(dbCommand, "Name", DbType.String, o.Name);
          for (int i = 0; i < paramValues.Count; i++)
          {
            DbInstance.AddInParameter(dbCommand, "P" + i, DbType.String, paramValues[i]);
          }
          // The insert runs as a non-query, so no generated ID or row data is returned to the
          // caller.
          DbInstance.ExecuteNonQuery(dbCommand);
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    /// <summary>
    /// 更新排序数据
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="sortdata"></param>
    public void UpdateSortData(DynamicEnumDatabaseInfo dbInfo, string sortdata)
    {
      //写成批量更新命令
      string[] batch = sortdata.Split('|');
      // sortdata holds "id,order" pairs separated by "|". With "5,1|8,2" the command text gets two
      // update statements using @Order0/@ID0 and @Order1/@ID1. The bound values are Order0=1,
      // ID0=5, Order1=2 and ID1=8.
      try
      {
        string[] row;
        StringBuilder strb = new StringBuilder(512);
        // The statement text is built before any row is parsed; its "Order"+i and "ID"+i names
        // must match the parameters added in the loop below.
        for (int i = 0; i < batch.Length; i++)
        {
          strb.AppendFormat("update [{0}] set [{1}]=@Order{2} where [{3}]=@ID{2};",
            dbInfo.TableName, dbInfo.OrderIndexField, i, dbInfo.IDField);
        }
        using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strb.ToString()))
        {
          for (int i = 0; i < batch.Length; i++)
          {
            // A row without a comma, including the single empty row an empty sortdata produces,
            // fails on row[1]. That failure surfaces as a ProgramException.
            row = batch[i].Split(',');
            DbInstance.AddInParameter(dbCommand, "Order" + i, DbType.Int32, Convert.ToInt32(row[1]));
            if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
            {
              DbInstance.AddInParameter(dbCommand, "ID" + i, DbType.Int32, Convert.ToInt32(row[0]));
            }
            else
            {
              DbInstance.AddInParameter(dbCommand, "ID" + i, DbType.String, row[0]);
            }
          }
          // All updates go as one command with no explicit transaction around them.
          DbInstance.ExecuteNonQuery(dbCommand);
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }

    #endregion

    #region 工具方法
    /// <summary>
    /// 获得SQL字段语句
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <returns></returns>
    private string GetSqlFieldList(DynamicEnumDatabaseInfo dbInfo)
    {
      // Columns are listed ID, name, order index, then any user parameter fields, each bracketed
      // first.
      List<string> fieldList = new List<string>();
      fieldList.Add(GetSqlFieldName(dbInfo.IDField));
      fieldList.Add(GetSqlFieldName(dbInfo.NameField));
      fieldList.Add(GetSqlFieldName(dbInfo.OrderIndexField));
      if (dbInfo.UserParamFieldNames != null)
      {
        foreach (string s in dbInfo.UserParamFieldNames)
        {
          fieldList.Add(GetSqlFieldName(s));
        }
      }


      // Distinct runs after bracketing, so "Name" and "[Name]" collapse into one column. The
      // comparison is case-sensitive, so "[name]" and "[Name]" both remain.
      fieldList = fieldList.Distinct().ToList();
      return string.Join(",", fieldList);
    }

    /// <summary>
    /// Wraps a bare name in brackets, so "Code" becomes "[Code]", and leaves "[Code]" unchanged. A
    /// null name throws on StartsWith.
    /// </summary>
    private string GetSqlFieldName(string fieldName)
    {
      string s = "";
      if (fieldName.StartsWith("[") && fieldName.EndsWith("]"))
      {
        s = fieldName;
      }
      else
      {
        s = "[" + fieldName + "]";
      }
      return s;
    }
    #endregion


    #region 通讯录相关
    /// <summary>
    /// 取得所有联系人分组
    /// </summary>
    /// <returns></returns>
    public DataTable SelectPersonalGroupList(CommonPersonalGroupType gType)
    {
      try
      {
        // Restricts the groups to the requested group type and to the owner type of the current
        // user.
        string sql = "SELECT * FROM CRM_MsgReceiverGroup WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID";

        using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
        {
          // The enum is converted to its stored string form by CommonPersonalGroupTypeDBMap before
          // binding.
          DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(gType));
          DbInstance.AddInParameter(cmd, "@OwnerTypeID", DbType.String, CurrentUserInfo.TypeID);
          return DbInstance.ExecuteDataSet(cmd).Tables[0];
        }
      }
      catch (CrmCustomException)
      {
        throw;
      }
      catch (DbException dbEx)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
        throw new ProgramException(dbEx.Message);
      }
      catch (Exception ex)
      {
        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message);
      }
    }


    #endregion

   
  }
}
