/*
 * A DbConnection that needs no database: Open and Close only switch the reported state between
 * Open and Closed, the name properties return fixed values, and asking it for a command or a
 * transaction throws NotSupportedException.
 */
using System;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.Tests
{
    /// <summary>A connection that opens and closes without a database, for tests whose commands never reach one.</summary>
    internal class FakeConnection : DbConnection
    {
        private ConnectionState _state;

        /// <summary>
        /// The starting state is the one given, Closed by default, so a test can hand over a
        /// connection that is already open.
        /// </summary>
        public FakeConnection(ConnectionState state = ConnectionState.Closed) { _state = state; }

        public override string ConnectionString { get; set; }
        public override string Database { get { return "test"; } }
        public override string DataSource { get { return "test"; } }
        public override string ServerVersion { get { return "0"; } }
        public override ConnectionState State { get { return _state; } }
        public override void ChangeDatabase(string databaseName) { }
        public override void Close() { _state = ConnectionState.Closed; }
        public override void Open() { _state = ConnectionState.Open; }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
        protected override DbCommand CreateDbCommand() { throw new NotSupportedException(); }
    }
}
