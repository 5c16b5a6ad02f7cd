/*
 * Runs a batch of non-query commands in one transaction. Execute adds the wrapper's own Text to
 * its Commands list and opens a connection and a transaction. TryExcuteCommands then runs each
 * command in order and collects the output parameters. The transaction commits only when no
 * procedure message came back; otherwise, or on any exception, it rolls back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace ZalvoLio.Mobile.Map
{
    class FetchExecute : FetchBase
    {
        public override FetchResult Execute(CmdWrapper wrapper)
        {
            FetchResult result = new FetchResult() { IsSuccess=true,OutParams=new List<OutParam>()};
            // A null wrapper gets back the initial result: successful, with an empty OutParams
            // list.
            if (wrapper != null)
            {
                if (wrapper.Commands == null)
                {
                    wrapper.Commands = new List<CmdWrapper>();
                }
                // The wrapper's Commands list is changed in place. Its own Text, with the
                // wrapper's CmdType and Parameters, runs last, after the listed commands.
                if (!string.IsNullOrEmpty(wrapper.Text))
                {
                    wrapper.Commands.Add(new CmdWrapper()
                    {
                        CmdType = wrapper.CmdType,
                        Parameters = wrapper.Parameters,
                        Text = wrapper.Text,
                        
                    });
                } 
                Database db = DbHelper.CreateDatabase("");
                using (DbConnection conn = db.CreateConnection())
                {
                    if (conn.State != System.Data.ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    DbTransaction tran = conn.BeginTransaction();
                    try
                    {
                        TryExcuteCommands(db, wrapper, result, conn, tran);
                        // Msg is set only from a procedure message, so an empty Msg means no
                        // command reported one.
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
                    conn.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 尝试执行命令
        /// </summary>
        private static void TryExcuteCommands(Database db,CmdWrapper wrapper, FetchResult result, DbConnection conn, DbTransaction tran)
        {
            if (wrapper.Commands != null && wrapper.Commands.Count > 0)
            {
                foreach (CmdWrapper cmd in wrapper.Commands)
                {
                    DbCommand dbCommand = CmdConvert.ToSelectCommand(db,conn,tran,cmd.CmdType,cmd.Text,cmd.Parameters);
                    DbParameter pReturn = Tool.TryAttachProcMessage(dbCommand, db);
                    // Tag ends up holding the affected-row count of the last command that ran.
                    result.Tag = dbCommand.ExecuteNonQuery();
                    // A non-empty string in the attached procedure-message parameter stops the
                    // batch. The remaining commands are skipped and Execute rolls back.
                    if (pReturn != null && !string.IsNullOrEmpty(pReturn.Value as string))
                    {
                        result.Msg = pReturn.Value as string;
                        result.IsSuccess = false;
                        break;
                    }
                    // Output parameters are gathered only for commands that finished without a
                    // message.
                    Tool.SetListOutParam(dbCommand,result.OutParams);
                }
            }
        }
    }
}
