// Stand-in for Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data.Database),
// which no registry serves; written from the project's callers: only the members they call.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// A database reached through an ADO.NET provider factory. Each call without a transaction
    /// opens its own connection and closes it when done; a call with a transaction runs on the
    /// transaction's connection and leaves it open.
    /// </summary>
    public abstract class Database
    {
        private static readonly ConcurrentDictionary<string, DbParameter[]> ParameterCache =
            new ConcurrentDictionary<string, DbParameter[]>();

        private readonly string connectionString;
        private readonly DbProviderFactory dbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("The connection string is empty.", nameof(connectionString));
            this.connectionString = connectionString;
            this.dbProviderFactory = dbProviderFactory ?? throw new ArgumentNullException(nameof(dbProviderFactory));
        }

        /// <summary>Index of the first parameter that takes a caller's value (after a return value).</summary>
        protected virtual int UserParametersStartIndex => 0;

        public DbConnection CreateConnection()
        {
            DbConnection connection = dbProviderFactory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        // ---- commands ----

        public DbCommand GetSqlStringCommand(string query)
        {
            if (string.IsNullOrEmpty(query)) throw new ArgumentException("The query is empty.", nameof(query));
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            if (string.IsNullOrEmpty(storedProcedureName))
                throw new ArgumentException("The stored procedure name is empty.", nameof(storedProcedureName));
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        /// <summary>A stored procedure command whose discovered parameters get the values in order.</summary>
        private DbCommand GetStoredProcCommandWithValues(string storedProcedureName, object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            DiscoverParameters(command);
            AssignParameters(command, parameterValues ?? new object[0]);
            return command;
        }

        // ---- parameters ----

        private void AddParameter(DbCommand command, string name, DbType dbType, int size,
            ParameterDirection direction, bool nullable, byte precision, byte scale,
            string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = BuildParameterName(name);
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.IsNullable = nullable;
            ((IDbDataParameter)parameter).Precision = precision;
            ((IDbDataParameter)parameter).Scale = scale;
            parameter.SourceColumn = sourceColumn;
            parameter.SourceVersion = sourceVersion;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public void AddParameter(DbCommand command, string name, DbType dbType,
            ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            AddParameter(command, name, dbType, 0, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, null);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, value);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType,
            string sourceColumn, DataRowVersion sourceVersion)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0,
                string.Empty, DataRowVersion.Default, DBNull.Value);
        }

        public void SetParameterValue(DbCommand command, string parameterName, object value)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            command.Parameters[BuildParameterName(parameterName)].Value = value ?? DBNull.Value;
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            return command.Parameters[BuildParameterName(name)].Value;
        }

        /// <summary>The name as the provider wants it; the base leaves it as given.</summary>
        protected virtual string BuildParameterName(string name)
        {
            return name;
        }

        /// <summary>
        /// Fills the command's parameters from the stored procedure's own definition, asking the
        /// database once per connection string and procedure and reusing the answer afterwards.
        /// </summary>
        public void DiscoverParameters(DbCommand command)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            string key = connectionString + ":" + command.CommandText;
            DbParameter[] cached = ParameterCache.GetOrAdd(key, _ =>
            {
                using (DbConnection connection = CreateConnection())
                using (DbCommand discovery = CreateCommand(command.CommandType, command.CommandText))
                {
                    connection.Open();
                    discovery.Connection = connection;
                    DeriveParameters(discovery);
                    var found = new DbParameter[discovery.Parameters.Count];
                    discovery.Parameters.CopyTo(found, 0);
                    discovery.Parameters.Clear();
                    return found;
                }
            });

            command.Parameters.Clear();
            foreach (DbParameter parameter in cached)
                command.Parameters.Add((DbParameter)((ICloneable)parameter).Clone());
        }

        /// <summary>Asks the provider for the stored procedure's parameters (the command is connected).</summary>
        protected abstract void DeriveParameters(DbCommand discoveryCommand);

        // ---- DataSet ----

        public DataSet ExecuteDataSet(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return Fill(command);
            }
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return Fill(command);
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            using (DbCommand command = CreateCommand(commandType, commandText))
                return ExecuteDataSet(command);
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (DbCommand command = GetStoredProcCommandWithValues(storedProcedureName, parameterValues))
                return ExecuteDataSet(command);
        }

        /// <summary>
        /// Sends the rows of one table back with the given commands (any may be null), on the
        /// transaction's connection when one is given. Returns the number of rows changed.
        /// </summary>
        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand,
            DbCommand updateCommand, DbCommand deleteCommand, DbTransaction transaction)
        {
            if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentException("The table name is empty.", nameof(tableName));

            DbCommand[] commands = { insertCommand, updateCommand, deleteCommand };
            DbConnection own = null;
            try
            {
                DbConnection connection;
                if (transaction != null)
                {
                    connection = transaction.Connection;
                }
                else
                {
                    own = OpenConnection();
                    connection = own;
                }

                foreach (DbCommand command in commands)
                {
                    if (command == null) continue;
                    command.Connection = connection;
                    command.Transaction = transaction;
                }

                using (DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter())
                {
                    adapter.InsertCommand = insertCommand;
                    adapter.UpdateCommand = updateCommand;
                    adapter.DeleteCommand = deleteCommand;
                    return adapter.Update(dataSet.Tables[tableName]);
                }
            }
            finally
            {
                own?.Dispose();
            }
        }

        // ---- non-query ----

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            using (DbCommand command = CreateCommand(commandType, commandText))
                return ExecuteNonQuery(command);
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            using (DbCommand command = GetStoredProcCommandWithValues(storedProcedureName, parameterValues))
                return ExecuteNonQuery(command);
        }

        // ---- scalar ----

        public object ExecuteScalar(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return command.ExecuteScalar();
            }
        }

        public object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteScalar();
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            using (DbCommand command = CreateCommand(commandType, commandText))
                return ExecuteScalar(command);
        }

        // ---- reader ----

        /// <summary>A reader whose connection closes when the reader is closed.</summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = OpenConnection();
            try
            {
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public IDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            using (DbCommand command = CreateCommand(commandType, commandText))
                return ExecuteReader(command);
        }

        // ---- helpers ----

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = dbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        /// <summary>
        /// Every call without a transaction opens a new connection here, even inside an ambient
        /// System.Transactions scope. Enterprise Library instead shares one open connection per
        /// database for the life of such a scope, and its readers there leave that connection open.
        /// </summary>
        private DbConnection OpenConnection()
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static void PrepareCommand(DbCommand command, DbTransaction transaction)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            if (transaction == null) throw new ArgumentNullException(nameof(transaction));
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
        }

        private DataSet Fill(DbCommand command)
        {
            var dataSet = new DataSet();
            using (DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
            }
            return dataSet;
        }

        private void AssignParameters(DbCommand command, object[] values)
        {
            int start = UserParametersStartIndex;
            if (command.Parameters.Count - start != values.Length)
                throw new InvalidOperationException(string.Format(
                    "The stored procedure {0} takes {1} parameters but {2} values were given.",
                    command.CommandText, command.Parameters.Count - start, values.Length));
            for (int i = 0; i < values.Length; i++)
                command.Parameters[i + start].Value = values[i] ?? DBNull.Value;
        }
    }
}
