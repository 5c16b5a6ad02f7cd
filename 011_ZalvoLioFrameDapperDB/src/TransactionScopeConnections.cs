/*
 * Keeps one open connection per connection string for each ambient System.Transactions
 * transaction, so calls made through GetConnection inside a TransactionScope share it. Entries are
 * created on first use and released when the transaction completes.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Transactions;

namespace ZalvoLio.Frame.DapperDB
{
    public static class TransactionScopeConnections
    {
        /// <summary>
        /// The outer key is the transaction and the inner key is the connection string. The outer
        /// dictionary's own lock guards it, and each inner dictionary is locked separately.
        /// </summary>
        private static readonly Dictionary<Transaction, Dictionary<string, DatabaseConnectionWrapper>> transactionConnections;

        static TransactionScopeConnections()
        {
            TransactionScopeConnections.transactionConnections = new Dictionary<Transaction, Dictionary<string, DatabaseConnectionWrapper>>();
        }

        public static DatabaseConnectionWrapper GetConnection(DapperDataBase db)
        {
            Transaction current = Transaction.Current;
            if (current == null)
            {
                // With no ambient transaction, the caller makes its own connection.
                return null;
            }

            Dictionary<string, DatabaseConnectionWrapper> dictionary;
            lock (TransactionScopeConnections.transactionConnections)
            {
                if (!TransactionScopeConnections.transactionConnections.TryGetValue(current, out dictionary))
                {
                    dictionary = new Dictionary<string, DatabaseConnectionWrapper>();
                    TransactionScopeConnections.transactionConnections.Add(current, dictionary);
                    // Registered only when the transaction is first seen, so cleanup runs once per
                    // transaction.
                    current.TransactionCompleted += new TransactionCompletedEventHandler(TransactionScopeConnections.OnTransactionCompleted);
                }
            }
            DatabaseConnectionWrapper databaseConnectionWrapper;
            lock (dictionary)
            {
                // Two database objects with the same connection string share one connection here.
                if (!dictionary.TryGetValue(db.ConnectionString, out databaseConnectionWrapper))
                {
                    DbConnection connection = db.CreateOpenConnection();
                    databaseConnectionWrapper = new DatabaseConnectionWrapper(connection);
                    dictionary.Add(db.ConnectionString, databaseConnectionWrapper);
                }
                // A new wrapper starts with one reference, held by the dictionary. AddRef gives
                // the caller a second, so the caller's Dispose brings it back to one and leaves
                // the connection open.
                databaseConnectionWrapper.AddRef();
            }
            return databaseConnectionWrapper;
        }

        private static void OnTransactionCompleted(object sender, TransactionEventArgs e)
        {
            Dictionary<string, DatabaseConnectionWrapper> dictionary;
            lock (TransactionScopeConnections.transactionConnections)
            {
                if (!TransactionScopeConnections.transactionConnections.TryGetValue(e.Transaction, out dictionary))
                {
                    return;
                }
                // Removed under the lock before disposal, so later lookups no longer find it.
                TransactionScopeConnections.transactionConnections.Remove(e.Transaction);
            }
            lock (dictionary)
            {
                foreach (DatabaseConnectionWrapper current in dictionary.Values)
                {
                    // Drops the dictionary's reference; the connection closes now unless a caller
                    // still holds one.
                    current.Dispose();
                }
            }
        }
    }
}
