/*
 * Runs a scalar query, which may be preceded by a batch of commands. The batch runs inside one
 * transaction that commits only if no command reports a procedure message. The scalar query runs
 * only if the batch succeeded, outside that transaction; its value goes to Tag and its output
 * parameters to OutParams. Any exception sets IsSuccess to false and puts the exception message in
 * Msg.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Mobile.Map
{
  class FetchScalar : FetchBase
  {
    public override FetchResult Execute(CmdWrapper wrapper)
    {
      FetchResult result = new FetchResult() { IsSuccess = true, OutParams = new List<OutParam>()};
      Database db = DbHelper.CreateDatabase("");

      using (var conn = db.CreateConnection())
      {
        try 
	{
	  if (conn.State != ConnectionState.Open)
	    {
	      conn.Open();
	    }

	  if (wrapper.Commands != null && wrapper.Commands.Count > 0)
	    {
	      DbTransaction tran = conn.BeginTransaction();

	      try 
		{
		  TryExcuteCommands(db, wrapper, result, conn, tran);
		  // A non-empty Msg here means a command reported a procedure message, so none of the
		  // batch's changes are kept.
		  if (string.IsNullOrEmpty(result.Msg))
		    {
		      tran.Commit();
		    }
		  else
		    {
		      tran.Rollback();
		    }

		} 
	      catch (Exception ex) 
		{
		  tran.Rollback();
		  result.IsSuccess = false;
		  result.Msg = ex.Message;
		}
	    }
	  if (result.IsSuccess)
	    {
	      DbCommand cmd = CmdConvert.ToSelectCommand(db, conn, null,wrapper.CmdType, wrapper.Text, wrapper.Parameters);
	      result.Tag = cmd.ExecuteScalar();
	      Tool.SetListOutParam(cmd, result.OutParams);
	    }
	  conn.Close();
	} 
	catch (Exception ex) 
	{
	  result.IsSuccess = false;
	  result.Msg = ex.Message;
	  }
	}
      return result;
    }

    /// <summary>
    /// Commands run in list order. The first one whose attached message parameter comes back as a
    /// non-empty string stops the loop, so later commands never run.
    /// </summary>
    private static void TryExcuteCommands(Database db, CmdWrapper wrapper, FetchResult result, DbConnection conn, DbTransaction tran)
    {
      foreach (var command in wrapper.Commands)
	{
	  DbCommand cmd = CmdConvert.ToSelectCommand(db, conn, tran, command.CmdType, command.Text, command.Parameters);
	  DbParameter procMessage = Tool.TryAttachProcMessage(cmd, db);

	  cmd.ExecuteNonQuery();
	  
	  if (procMessage != null && !string.IsNullOrEmpty (procMessage.Value as string))
	    {
	      result.Msg = procMessage.Value as string;
	      result.IsSuccess = false;
	      return;
	    }
	}
    }
  }
}
