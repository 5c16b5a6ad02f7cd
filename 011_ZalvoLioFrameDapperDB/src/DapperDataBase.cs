/*
 * Base class for database access over Dapper. It keeps a connection string and an optional command
 * timeout, and subclasses supply the code that opens a connection. Every query helper gets its
 * connection through GetOpenConnecttion, which reuses the ambient transaction's connection when
 * there is one.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ZalvoLio.Frame.DapperDB
{
    public abstract partial class DapperDataBase:IDapperDataBase
    {
        private string m_constr;
        /// <summary>
        /// Null leaves the timeout to Dapper's default.
        /// </summary>
        private int? m_commandTimeout;

        public DapperDataBase(string constr,int? commandTimeout=null)
        {
            m_constr           = constr;
            m_commandTimeout   = commandTimeout;
        }

        public string ConnectionString
        {
            get
            {
                return m_constr;
            }
        }


        public abstract System.Data.Common.DbConnection CreateOpenConnection();

        protected DatabaseConnectionWrapper GetOpenConnecttion()
        {
            var conn = TransactionScopeConnections.GetConnection(this);
            // Null means there is no ambient transaction, so a fresh wrapper holding one reference
            // is made.
            return conn ?? GetWrappedConnection();
        }

        protected virtual DatabaseConnectionWrapper GetWrappedConnection()
        {
            return new DatabaseConnectionWrapper(CreateOpenConnection());
        }

        /// <summary>
        /// Hook applied to every param before it reaches Dapper; the base returns it unchanged.
        /// </summary>
        public virtual object Validate(object param)
        {
            return param;
        }

        IEnumerable<object> IDapperDataBase.Query(string sql, object param, IDbTransaction tran, bool buffered, CommandType? commandType)
        {
            return this.Query(sql, param, tran, buffered, commandType);
        }
    }
}
