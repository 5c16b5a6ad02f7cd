/*
 * Runs Dapper calls for the base class, and every call splits the same way. With no transaction, a
 * wrapped connection comes from GetOpenConnecttion and is released when the call ends. With a
 * transaction, the transaction's own connection is used and is left open for the caller. Each call
 * passes param through Validate first and uses the instance command timeout, except QueryReader,
 * which takes its own timeout. The typed QueryMultiple overloads build on the GridReader overload
 * and read its result sets in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;


namespace ZalvoLio.Frame.DapperDB
{
    public partial class DapperDataBase
    {
        public IEnumerable<T> Query<T>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            if (tran == null)
            {
                // The using disposes the wrapper: outside a transaction scope that closes the
                // connection, and inside one it only drops this call's reference.
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Query<T>(conn.Connection, sql, Validate(param), tran, buffered, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                // tran.Connection belongs to the caller and is not closed here.
                return SqlMapper.Query<T>(tran.Connection, sql, Validate(param), tran, buffered, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Returns Dapper's untyped rows, one dynamic object per row.
        /// </summary>
        public IEnumerable<object> Query(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Query(conn.Connection, sql, Validate(param), tran, buffered, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.Query(tran.Connection, sql, Validate(param), tran, buffered, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// splitOn names the column where the next object starts. With columns Id, Total, Id, Name
        /// and the default "Id", T1 gets Id and Total, T2 gets the second Id and Name, and map
        /// joins them into the T1 that is returned.
        /// </summary>
        public IEnumerable<T1> Query<T1, T2>(string sql, Func<T1, T2, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Query<T1, T2, T1>(conn.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.Query<T1, T2, T1>(tran.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Same split rule with three objects per row; splitOn may list several columns separated
        /// by commas.
        /// </summary>
        public IEnumerable<T1> Query<T1,T2,T3>(string sql, Func<T1, T2,T3, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Query<T1, T2,T3, T1>(conn.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.Query<T1, T2,T3, T1>(tran.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Four objects per row; map must return the first object, which becomes the result
        /// element.
        /// </summary>
        public IEnumerable<T1> Query<T1, T2, T3,T4>(string sql, Func<T1, T2, T3,T4, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Query<T1, T2, T3, T4, T1>(conn.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.Query<T1, T2, T3, T4, T1>(tran.Connection, sql, map, Validate(param), tran, buffered, splitOn, this.m_commandTimeout, commandType);
            }
        }

        public Dapper.SqlMapper.GridReader QueryMultiple(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            if (tran == null)
            {
                var conn = GetOpenConnecttion();
                // The grid reader is read after this returns: outside a transaction scope the
                // connection goes to Dapper closed, so Dapper reopens it and the reader closes it after
                // the last result set; inside one only this call's reference to the shared connection
                // is released.
                if (System.Transactions.Transaction.Current == null) conn.Connection.Close(); else conn.Dispose();
                return SqlMapper.QueryMultiple(conn.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
            }
            else
            {
                // The transaction's connection stays open while the grid reader is read.
                return SqlMapper.QueryMultiple(tran.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Returns the number of rows Dapper reports as affected.
        /// </summary>
        public int Execute(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.Execute(conn.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.Execute(tran.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Reads the first two result sets in the order the SQL emits them, so T1 must match the
        /// first SELECT and T2 the second.
        /// </summary>
        public Tuple<IEnumerable<T1>, IEnumerable<T2>> QueryMultiple<T1, T2>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            var r = this.QueryMultiple(sql, Validate(param), tran, buffered, commandType);
            // A reader that is already consumed yields null instead of a tuple, so callers must
            // check for null.
            if (r.IsConsumed == false)
            {
                var r1 = r.Read<T1>(buffered);
                var r2 = r.Read<T2>(buffered);
                return new Tuple<IEnumerable<T1>, IEnumerable<T2>>(r1, r2);
            }
            return null;
        }

        /// <summary>
        /// Same as the two-set overload, extended to three result sets taken in order.
        /// </summary>
        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>> QueryMultiple<T1, T2, T3>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            var r = this.QueryMultiple(sql, Validate(param), tran, buffered, commandType);
            if (r.IsConsumed == false)
            {
                var r1 = r.Read<T1>(buffered);
                var r2 = r.Read<T2>(buffered);
                var r3 = r.Read<T3>(buffered);
                return new Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>>(r1, r2, r3);
            }
            return null;
        }

        /// <summary>
        /// Four result sets, mapped in order to T1 through T4.
        /// </summary>
        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>> QueryMultiple<T1, T2, T3, T4>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            var r = this.QueryMultiple(sql, Validate(param), tran, buffered, commandType);
            if (r.IsConsumed == false)
            {
                var r1 = r.Read<T1>(buffered);
                var r2 = r.Read<T2>(buffered);
                var r3 = r.Read<T3>(buffered);
                var r4 = r.Read<T4>(buffered);
                return new Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>>(r1, r2, r3, r4);
            }
            return null;
        }

        /// <summary>
        /// Five result sets, mapped in order to T1 through T5. The reads must stay in this order
        /// because each Read moves on to the next set.
        /// </summary>
        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>> QueryMultiple<T1, T2, T3, T4, T5>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null)
        {
            var r = this.QueryMultiple(sql, Validate(param), tran, buffered, commandType);
            if (r.IsConsumed == false)
            {
                var r1 = r.Read<T1>(buffered);
                var r2 = r.Read<T2>(buffered);
                var r3 = r.Read<T3>(buffered);
                var r4 = r.Read<T4>(buffered);
                var r5 = r.Read<T5>(buffered);
                return new Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>>(r1, r2, r3, r4, r5);
            }
            return null;
        }

        /// <summary>
        /// Dapper returns the first column of the first row, converted to T.
        /// </summary>
        public T ExecuteScalar<T>(string sql, object param = null, IDbTransaction tran = null, CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    return SqlMapper.ExecuteScalar<T>(conn.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
                }
            }
            else
            {
                return SqlMapper.ExecuteScalar<T>(tran.Connection, sql, Validate(param), tran, this.m_commandTimeout, commandType);
            }
        }

        /// <summary>
        /// Without a transaction, the rows are copied into a DataTable and a reader over that copy
        /// is returned, so it stays usable after the connection is released. With a transaction,
        /// the live reader is returned and the caller must close it. The timeout comes from the
        /// commandTimeout argument, not from the instance.
        /// </summary>
        public System.Data.IDataReader QueryReader(string sql, object param = null, IDbTransaction tran = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            if (tran == null)
            {
                using (var conn = GetOpenConnecttion())
                {
                    using (var reader = SqlMapper.ExecuteReader(conn.Connection, sql, Validate(param), tran, commandTimeout, commandType))
                    {
                        var dt = new DataTable();
                        // Load reads every row before the usings dispose the reader and release
                        // the connection.
                        dt.Load(reader);
                        return dt.CreateDataReader();
                    }
                }
            }
            else
            {
                return SqlMapper.ExecuteReader(tran.Connection, sql, Validate(param), tran, commandTimeout, commandType);
            }
        }
    }
}
