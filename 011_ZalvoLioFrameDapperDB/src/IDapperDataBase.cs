/*
 * Contract for the Dapper database classes: the connection string, connection opening, parameter
 * validation, and query, scalar, multi-result, reader and execute calls that take an optional
 * transaction. Passing tran runs the call on that transaction's connection. Leaving it null lets
 * the implementation obtain and release a connection itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.Frame.DapperDB
{
    public interface IDapperDataBase
    {
        string ConnectionString { get; }

        /// <summary>
        /// Returns a connection that is already open and that the caller owns.
        /// </summary>
        DbConnection CreateOpenConnection();

        /// <summary>
        /// Applied to param before each call.
        /// </summary>
        object Validate(object param);

        IEnumerable<T> Query<T>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        IEnumerable<object> Query(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        /// <summary>
        /// map combines the objects split from one row at splitOn and returns the element for the
        /// result.
        /// </summary>
        IEnumerable<T1> Query<T1, T2>(string sql, System.Func<T1, T2, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null);

        IEnumerable<T1> Query<T1, T2, T3>(string sql, System.Func<T1, T2, T3, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null);

        IEnumerable<T1> Query<T1, T2, T3, T4>(string sql, System.Func<T1, T2, T3, T4, T1> map, object param = null, IDbTransaction tran = null, bool buffered = true, string splitOn = "Id", CommandType? commandType = null);


        T ExecuteScalar<T>(string sql, object param = null, IDbTransaction tran = null, CommandType? commandType = null);

        /// <summary>
        /// Returns null when the grid reader is already consumed.
        /// </summary>
        Tuple<IEnumerable<T1>, IEnumerable<T2>> QueryMultiple<T1, T2>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>> QueryMultiple<T1, T2, T3>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>> QueryMultiple<T1, T2, T3, T4>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>> QueryMultiple<T1, T2, T3, T4, T5>(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        /// <summary>
        /// The connection opened for this reader closes only after the last result set has been
        /// read.
        /// </summary>
        Dapper.SqlMapper.GridReader QueryMultiple(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);

        /// <summary>
        /// commandTimeout is given per call here, unlike in the other members.
        /// </summary>
        IDataReader QueryReader(string sql, object param = null, IDbTransaction tran = null, int? commandTimeout = null, CommandType? commandType = null);

        int Execute(string sql, object param = null, IDbTransaction tran = null, bool buffered = true, CommandType? commandType = null);
    }
}
