/*
 * Shares one DbConnection among several users by counting references. The constructor starts the
 * count at one, AddRef adds one, and each Dispose removes one; the connection is disposed when the
 * count reaches zero.
 */
using System;
using System.Data.Common;
using System.Threading;  

namespace ZalvoLio.Frame.DapperDB
{
    public class DatabaseConnectionWrapper : IDisposable
    {
        private int refCount;

        public DbConnection Connection { get; private set; }
        public bool IsDisposed
        {
            get
            {
                // Zero means the connection has been disposed and Connection is null.
                return (refCount == 0);
            }
        }

        public DatabaseConnectionWrapper(DbConnection connection)
        {
            this.Connection = connection;
            this.refCount = 1;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Interlocked keeps the count correct when several threads release at once.
                int remaining = Interlocked.Decrement(ref this.refCount);
                if (remaining == 0)
                {
                    this.Connection.Dispose();
                    this.Connection = null;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public DatabaseConnectionWrapper AddRef()
        {
            Interlocked.Increment(ref this.refCount);
            return this;
        }
    }
}
