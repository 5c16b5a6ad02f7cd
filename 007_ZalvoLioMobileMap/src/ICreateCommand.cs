/*
 * Contract that builds a DbCommand for a type, database and template.
 */
using System;

using Database = Microsoft.Practices.EnterpriseLibrary.Data.Database;
using System.Data.Common;

namespace ZalvoLio.Mobile.Map
{
    interface ICreateCommand
    {
        DbCommand Get(Type type, Database db, DbTemplate templateDef);
    }
}
