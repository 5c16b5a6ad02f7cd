/*
 * Holds the entity type, database and template together so that any ICreateCommand strategy can
 * build its DbCommand from one shared context.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
namespace ZalvoLio.Mobile.Map
{
    class CmdBuilder
    {
        public Type Type { get; set; }
        public Database Db { get; set; }
        public DbTemplate Template { get; set; }
        public DbCommand Get(ICreateCommand cmd)
        {
            return cmd.Get(Type, Db, Template);
        }
    }
}
