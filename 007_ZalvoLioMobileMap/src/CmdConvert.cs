using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Mobile.Map
{
  /// <summary>
  /// Turns the command a mobile client describes (type, text, DbParam list) into a DbCommand on
  /// the given connection and transaction.
  /// </summary>
  public static class CmdConvert
  {
    public static DbCommand ToSelectCommand(Database db, DbConnection conn, DbTransaction tran, CmdType cmdType, string text, List<DbParam> parameters)
    {
      DbCommand cmd = cmdType == CmdType.StoredProcedure ? db.GetStoredProcCommand(text) : db.GetSqlStringCommand(text);
      return Attach(cmd, conn, tran, parameters);
    }

    /// <summary>
    /// With no text, selects the entity's own record (CmdSelectSelf): the row of its table whose
    /// key equals the value of the key's parameter (such as @Id) in parameters.
    /// </summary>
    public static DbCommand ToSelectSelfCommand(Database db, DbConnection conn, DbTransaction tran, string text, List<DbParam> parameters, Type type, DbTemplate template)
    {
      DbCommand cmd = !string.IsNullOrEmpty(text) ? db.GetSqlStringCommand(text)
        : new CmdBuilder { Type = type, Db = db, Template = template }.Get(new CmdSelectSelf());
      if (cmd == null)
	{
	  throw new Exception("出错：对象没有主键字段");
	}
      return Attach(cmd, conn, tran, parameters);
    }

    private static DbCommand Attach(DbCommand cmd, DbConnection conn, DbTransaction tran, List<DbParam> parameters)
    {
      cmd.Connection = conn;
      cmd.Transaction = tran;
      if (parameters != null)
	{
	  foreach (DbParam p in parameters)
	    {
	      if (cmd.Parameters.Contains(p.Name))
		{
		  cmd.Parameters[p.Name].Value = p.Value ?? DBNull.Value;
		  continue;
		}
	      DbParameter dp = cmd.CreateParameter();
	      dp.ParameterName = p.Name;
	      dp.DbType = (DbType)p.Type;
	      dp.Direction = (ParameterDirection)p.Direction;
	      if (p.Size > 0)
		{
		  dp.Size = p.Size;
		}
	      dp.Value = p.Value ?? DBNull.Value;
	      cmd.Parameters.Add(dp);
	    }
	}
      return cmd;
    }
  }
}
