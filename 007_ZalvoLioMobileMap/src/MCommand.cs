/*
 * Builds CmdWrapper command descriptions for text queries, stored procedures, paged queries and
 * saves, and defines the enums and serializable command types they use. The generic overloads put
 * the entity type's assembly-qualified name into EntityType. The untyped ones take that name as an
 * optional string and leave EntityType unset when it is empty. Paged commands call the cp_PageData
 * procedure with parameters made by CreateParam. Save commands carry entities and nested commands
 * under FetchType.Save.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Common.Util;
using System.Runtime.Serialization;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Map
{
    public static class CmdHelper
    {
        public static CmdWrapper CommandText(string AQName=null)
        {
            CmdWrapper cmd = new CmdWrapper { CmdType = CmdType.Text };

            // A null or empty name leaves EntityType at its default instead of setting it to an
            // empty string.
            if(!string.IsNullOrEmpty(AQName))
            {
                cmd.EntityType=AQName;
            }

            return cmd;
        }
        public static CmdWrapper CommandText<T>()
        {
            return new CmdWrapper { CmdType = CmdType.Text,EntityType=typeof(T).AssemblyQualifiedName };
        }

        public static CmdWrapper CommandProc(string AQName=null)
        {
            CmdWrapper cmd = new CmdWrapper { CmdType = CmdType.StoredProcedure };

            if (!string.IsNullOrEmpty(AQName))
            {
                cmd.EntityType = AQName;
            }

            return cmd;
        }

        public static CmdWrapper CommandProc<T>()
        {
            return new CmdWrapper { CmdType = CmdType.StoredProcedure,EntityType=typeof(T).AssemblyQualifiedName };
        }

        /// <summary>
        /// Wraps any SQL in the cp_PageData procedure. The page index and page size are passed with
        /// the String data type, and only the count flag is Boolean.
        /// </summary>
        public static CmdWrapper CommandProcByPage<T>(string sql, int pageIndex, int pageSize, string idField, string sortsField, bool isTotalCount = false)
        {
            return new CmdWrapper { CmdType = CmdType.StoredProcedure, EntityType = typeof(T).AssemblyQualifiedName, Text = "cp_PageData",
                Parameters = new List<DbParam> { 
                                 CreateParam("@Sql", sql, Model.DataType.String),
                                 CreateParam("@PageIndex", pageIndex, Model.DataType.String),
                                 CreateParam("@PageSize", pageSize, Model.DataType.String),
                                 CreateParam("@Id", idField, Model.DataType.String),
                                 CreateParam("@Sort", sortsField, Model.DataType.String),
                                 CreateParam("@IsCount", isTotalCount, Model.DataType.Boolean) }
            };
        }

        /// <summary>
        /// Builds the same paged command as the generic overload but without an EntityType.
        /// </summary>
        public static CmdWrapper CommandProcByPage(string sql, int pageIndex, int pageSize, string idField, string sortsField, bool isTotalCount = false)
        {
            return new CmdWrapper { CmdType = CmdType.StoredProcedure,  Text = "cp_PageData",
                Parameters = new List<DbParam> { 
                                 CreateParam("@Sql", sql, Model.DataType.String),
                                 CreateParam("@PageIndex", pageIndex, Model.DataType.String),
                                 CreateParam("@PageSize", pageSize, Model.DataType.String),
                                 CreateParam("@Id", idField, Model.DataType.String),
                                 CreateParam("@Sort", sortsField, Model.DataType.String),
                                 CreateParam("@IsCount", isTotalCount, Model.DataType.Boolean) }
            };
        }

        #region Save

        /// <summary>
        /// Copies the typed list into a List of EntityBase, since a List&lt;T&gt; cannot be passed
        /// where a List&lt;EntityBase&gt; is expected.
        /// </summary>
        private static List<ZalvoLio.Mobile.Model.Domain.EntityBase> ToListBase<T>(List<T> entities) where T : ZalvoLio.Mobile.Model.Domain.EntityBase 
        {
            var blist = new List<ZalvoLio.Mobile.Model.Domain.EntityBase>();
            foreach (T e in entities)
            {
                blist.Add(e);
            }

            return blist;
        }

        public static CmdWrapper CommandSave<T>(List<T> entities, List<CmdWrapper> commands = null) where T : ZalvoLio.Mobile.Model.Domain.EntityBase
        {
            return CommandSave(ToListBase(entities),commands);
        }

        /// <summary>
        /// Entities and Commands are assigned only when their list is non-empty, so an empty list
        /// and null give the same wrapper. With both lists empty the result is a bare Save command.
        /// </summary>
        public static CmdWrapper CommandSave(List<ZalvoLio.Mobile.Model.Domain.EntityBase> entities, List<CmdWrapper> commands = null)
        {
            var w = new CmdWrapper { FetchType = FetchType.Save };
            if (entities != null && entities.Count > 0)
            {
                w.Entities = entities;
            }
            if (commands != null && commands.Count > 0)
            {
                w.Commands = commands;
            }
            return w;
        }
        #endregion

        #region Parameter
        public static DbParam CreateParam(string paramName,object value=null,ZalvoLio.Mobile.Model.DataType dbType=Model.DataType.String, ParamDirection direction =ParamDirection.Input, int size = 1)
        {
            var p=new DbParam { Type=dbType,Direction=direction, Name = paramName };
            if (direction != ParamDirection.Output)
            {
                p.Value = value != null ? value : DBNull.Value;
            }
            if (direction == ParamDirection.Output)
            {
                if (dbType == Model.DataType.String)
                {
                    p.Size = size;
                }
            }
            return p;
        }
        #endregion
    }

    /// <summary>
    /// Serializable command that carries a typed Filter on top of CmdLight.
    /// </summary>
    [DataContract]
    public class CmdFilter<T> : CmdLight
    {
        [DataMember]
        public T Filter { get; set; }

    }

    [DataContract]
    public class CmdLight<T> : CmdLight
    {
        [DataMember]
        public List<T> Entities { get; set; }
    }

    /// <summary>
    /// Says what kind of operation a CmdWrapper asks for. CommandSave sets Save and DbMap sets
    /// Fetch.
    /// </summary>
    public enum FetchType
    {
        Fetch = 0,
        Excute = 1,
        FetchId = 2,
        FetchLevelId = 3,
        FetchScalar=4,
        FetchSelf=5,
        Login=6,
        Save=7,
        Validate=8,
    }

    /// <summary>
    /// Uses the same numbers as System.Data.ParameterDirection.
    /// </summary>
    public enum ParamDirection
    {
        Input = 1, Output = 2, InputOutput = 3, ReturnValue = 6
    }

    /// <summary>
    /// Uses the same numbers as System.Data.CommandType.
    /// </summary>
    public enum CmdType
    {
        Text=1, StoredProcedure=4
    }
}
