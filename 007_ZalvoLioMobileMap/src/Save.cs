/*
 * Saves entities and then runs extra commands, all inside one transaction. Entities are split into
 * DynamicObj and other objects and grouped into runs that share a table or type. Each run is
 * written through a data adapter update built by CmdBuilder. The transaction commits only when no
 * command reports a procedure message; any exception rolls it back and is returned in Msg.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Map
{
  class Save : FetchBase
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      FetchResult result = new FetchResult() { IsSuccess = true, OutParams = new List<OutParam>()};

      // With neither entities nor commands there is nothing to do, so the result is returned with
      // IsSuccess still true.
      if (IsValidData(wrapper))
      {
	Database db = DbHelper.CreateDatabase("");

	using (var conn = db.CreateConnection())
	{
	  if (conn.State != ConnectionState.Open)
	    {
	      conn.Open();
	    }

	  DbTransaction tran = conn.BeginTransaction();

	  try 
	  {
	    TrySaveData(db, wrapper, conn, tran);
	    TryExcuteCommands(db, wrapper, result, conn, tran);
	    if (string.IsNullOrEmpty (result.Msg))
	    {
	      tran.Commit();
	    }
	    else
	    {
	      tran.Rollback ();
	    }
	  } 
	  catch (Exception ex) 
	    {
	      tran.Rollback();
	      result.IsSuccess = false;
	      result.Msg = ex.Message;
	    }

	  conn.Close();
	}
      }
      return  result;
    }

    private static bool IsValidData(CmdWrapper wrapper)
    {
      return (wrapper.Entities != null && wrapper.Entities.Count > 0) || (wrapper.Commands != null && wrapper.Commands.Count > 0);
    }
    
    private static void TryExcuteCommands(Database db, CmdWrapper wrapper, FetchResult result, DbConnection conn, DbTransaction tran)
    {
      if (wrapper.Commands != null && wrapper.Commands.Count > 0)
      {
        ExcuteCommands(db, wrapper, result, conn, tran);
      }
    }

    private void TrySaveData(Database db, CmdWrapper wrapper, DbConnection conn, DbTransaction tran)
    {
      if (wrapper.Entities != null && wrapper.Entities.Count > 0)
	{
	  // Both queries are lazy and hold the original list, so replacing wrapper.Entities below does
	  // not change what nonDynamic yields.
	  var dynamic = wrapper.Entities.Where(p => p is DynamicObj);
	  var nonDynamic = wrapper.Entities.Where(p => !(p is DynamicObj));

	  if (dynamic.Count() > 0)
	    {
	      wrapper.Entities = dynamic.ToList();
	      UpdateDynamic(db, tran, wrapper);
	    }
	  
	  if (nonDynamic.Count() > 0)
	    {
	      // Ordinary entities are handed to CmdBuilder and MapConverter with a null template.
	      wrapper.Template = null;
	      wrapper.Entities = nonDynamic.ToList();
	      UpdateNonDynamic(db, tran, wrapper);
	    }
	}
    }

    /// <summary>
    /// Output parameters are collected after each command that returns no message. On the first
    /// non-empty procedure message the loop returns, keeping the values gathered so far.
    /// </summary>
    private static void ExcuteCommands(Database db, CmdWrapper wrapper, FetchResult result, DbConnection conn, DbTransaction tran)
    {
      foreach (var command in wrapper.Commands)
      {
	DbCommand cmd = CmdConvert.ToSelectCommand(db, conn, tran, command.CmdType, command.Text, command.Parameters);
	DbParameter procMessage = Tool.TryAttachProcMessage(cmd, db);
	
	cmd.ExecuteNonQuery();
	
	if (procMessage != null && !string.IsNullOrEmpty(procMessage.Value as string))
	  {
	    result.Msg = procMessage.Value as string;
	    result.IsSuccess = false;
	    return;
	  }

	Tool.SetListOutParam(cmd, result.OutParams);
      }
    }

    /// <summary>
    /// 保存非动态单据
    /// </summary>
    private int UpdateNonDynamic(Database db, DbTransaction tran, CmdWrapper wrapper)
    {
      // Consecutive entities of the same runtime type form one batch. For example, A, A, B, A
      // gives three ToDb calls with two, one and one entities, and the returned count is their
      // sum.
      Type firstOne = wrapper.Entities.First().GetType();
      List<Object> leafs = new List<object>();

      int i = 0;

      foreach (var entity in wrapper.Entities)
      {
	if (entity.GetType() == firstOne)
	  {
	    leafs.Add(entity);
	  }
	else
	  {
	    i += ToDb(db, tran, leafs, wrapper.Template);

	    // Clearing is possible because ToDb has already written this batch by the time it returns.
	    leafs.Clear();
	    firstOne = entity.GetType();
	    leafs.Add(entity);
	  }
      }

      i += ToDb(db, tran, leafs, wrapper.Template);

      return i;
    }

    /// <summary>
    /// 保存动态单据
    /// </summary>
    private int UpdateDynamic(Database db, DbTransaction tran, CmdWrapper wrapper)
    {
      // Sorting by DBTable brings each table's objects together; for example, T2, T1, T1 becomes
      // T1, T1, T2 and gives two ToDb calls. wrapper.Template must not be null, because its Table
      // and FormId are rewritten for each group.
      var ordered = Utility.ToList<object, DynamicObj>(wrapper.Entities).OrderBy(p => p.DBTable);

      wrapper.Template.Table = ordered.First().DBTable;
      wrapper.Template.FormId = ordered.First().FormId;
      wrapper.Entities.Clear();

      int i = 0;

      foreach (var dynamic in ordered)
      {
	if (dynamic.DBTable == wrapper.Template.Table)
	  {
	    wrapper.Entities.Add(dynamic);
	  }
	else
	  {
	    i += ToDb(db, tran, wrapper.Entities, wrapper.Template);

	    wrapper.Entities.Clear();
	    wrapper.Template.Table = dynamic.DBTable;
	    wrapper.Template.FormId = dynamic.FormId;
	    wrapper.Entities.Add(dynamic);
	  }

      }

      i += ToDb(db, tran, wrapper.Entities, wrapper.Template);

      return i;
    }

    /// <summary>
    /// Builds insert, update and delete commands for the first item's type and the template, then
    /// applies the list as a DataTable with UpdateDataSet under the transaction. It returns the
    /// affected row count, or 0 for a null or empty list.
    /// </summary>
    private int ToDb(Database db, DbTransaction tran, IEnumerable<Object> list, DbTemplate templateDef)
    {
      int result = 0;

      if (list != null && list.Count() > 0) 
	{
	  Type entityType = list.First().GetType();
	  CmdBuilder builder = new CmdBuilder() { Type = entityType, Db = db, Template = templateDef };
	  DbCommand insert = builder.Get(new CmdInsert());
	  DbCommand update = builder.Get(new CmdUpdate());
	  DbCommand del = builder.Get(new CmdDelete());
	  DataSet ds = new DataSet();
	  
	  ds.Tables.Add(MapConverter.ToDataTable(list, templateDef));
	  result = db.UpdateDataSet(ds, ds.Tables[0].TableName, insert, update, del, tran);	
	}

      return result;
    }
  }
}
