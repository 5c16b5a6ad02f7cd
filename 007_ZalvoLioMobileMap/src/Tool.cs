using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Map
{
  /// <summary>
  /// Helpers of the fetch classes: the procedure's message parameter, output parameters and the
  /// field flags of TC_AppField.
  /// </summary>
  static class Tool
  {
    /// <summary>
    /// The message parameter of a stored procedure: its string output parameter, when the
    /// caller gave one; a non-empty value after the call is the procedure's error text.
    /// </summary>
    public static DbParameter TryAttachProcMessage(DbCommand cmd, Database db)
    {
      if (cmd.CommandType != CommandType.StoredProcedure)
	{
	  return null;
	}
      foreach (DbParameter p in cmd.Parameters)
	{
	  if (p.Direction == ParameterDirection.Output && (p.DbType == DbType.String || p.DbType == DbType.AnsiString))
	    {
	      return p;
	    }
	}
      return null;
    }

    /// <summary>
    /// Adds every output, input-output and return-value parameter of the command to the list.
    /// </summary>
    public static void SetListOutParam(DbCommand cmd, List<OutParam> outParams)
    {
      foreach (DbParameter p in cmd.Parameters)
	{
	  if (p.Direction != ParameterDirection.Input)
	    {
	      outParams.Add(new OutParam { Name = p.ParameterName, value = p.Value });
	    }
	}
    }

    /// <summary>
    /// TC_AppField.DataFlag is a string of 0/1 characters; the flag's number is its position.
    /// </summary>
    public static bool GetFlag(string dataFlag, DataFlag flag)
    {
      int i = (int)flag;
      return !string.IsNullOrEmpty(dataFlag) && dataFlag.Length > i && dataFlag[i] == '1';
    }
  }
}
