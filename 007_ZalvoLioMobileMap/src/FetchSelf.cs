/*
 * Runs the wrapper's query and maps the first result table into objects of the type named by
 * EntityType, returned in Entities. Any exception is reported through IsSuccess false and Msg.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Map
{
  class FetchSelf : FetchBase 
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      FetchResult result = new FetchResult() { IsSuccess = true, Entities = new List<Object>()};

      try 
	{
      
      Database db = DbHelper.CreateDatabase("");

      using (var conn = db.CreateConnection())
	{
      
	  if (conn.State != ConnectionState.Open)
	    {
	      conn.Open();
	    }
      
	  DbCommand cmd = CmdConvert.ToSelectSelfCommand(db, conn, null, wrapper.Text, wrapper.Parameters, Type.GetType(wrapper.EntityType), wrapper.Template);
	  DataSet ds = db.ExecuteDataSet(cmd);
	  
	  // With no table or no rows, Entities stays the empty list set in the initializer.
	  if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
	    {
	      DbTemplate template = null;

	      // Dynamic objects have no fixed table. The form id and table name are therefore read
	      // from the first row's FormId and DBTable columns, giving the mapper a template.
	      if (Type.GetType(wrapper.EntityType) == typeof(DynamicObj))
		{
		  template = new DbTemplate();
		  template.FormId = ds.Tables[0].Rows[0]["FormId"] as string;
		  template.Table = ds.Tables[0].Rows[0]["DBTable"] as string;
		}

	      result.Entities = new List<Object>();
	      MapConverter.ToList(ds.Tables[0], Type.GetType(wrapper.EntityType), template, result.Entities);
	    }
	  conn.Close ();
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
