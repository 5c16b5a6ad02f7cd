/*
 * Runs one command described by a CmdWrapper against the default database and packs the outcome
 * into a FetchResult. Rows of the first returned table become objects of the type named in
 * EntityType, and each non-input parameter is copied into OutParams. Exceptions are caught and
 * reported as IsSuccess false with their message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Mobile.Map
{
  /// <summary>
  /// 通用查询: runs the wrapper's text or procedure and maps the first table into EntityType
  /// entities; output parameters go to OutParams.
  /// </summary>
  class Fetch : FetchBase
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      // The result starts as a success with empty lists, so an empty query or a blank EntityType
      // yields success with RowCount 0.
      FetchResult result = new FetchResult() { IsSuccess = true, Entities = new List<Object>(), OutParams = new List<OutParam>() };

      try
	{
	  Database db = DbHelper.CreateDatabase("");

	  using (var conn = db.CreateConnection())
	    {
	      if (conn.State != ConnectionState.Open)
		{
		  conn.Open();
		}

	      DbCommand cmd = CmdConvert.ToSelectCommand(db, conn, null, wrapper.CmdType, wrapper.Text, wrapper.Parameters);
	      DataSet ds = db.ExecuteDataSet(cmd);

	      if (ds.Tables.Count > 0 && !string.IsNullOrEmpty(wrapper.EntityType))
		{
		  MapConverter.ToList(ds.Tables[0], Type.GetType(wrapper.EntityType), wrapper.Template, result.Entities);
		}
	      result.RowCount = result.Entities.Count;
	      // This runs after execution, so OutParams hold the values the command returned.
	      Tool.SetListOutParam(cmd, result.OutParams);
	      conn.Close();
	    }
	}
      catch (Exception ex)
	{
	  result.IsSuccess = false;
	  result.Msg = ex.Message;
	}
      return result;
    }
  }
}
