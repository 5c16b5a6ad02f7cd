/*
 * Contract that turns a type and template into field mappings.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Map
{
    interface IMap
    {
        //interface中，不能写具体执行代码，public是默认的（不用写）
        List<FieldInfo> Get(Type type, DbTemplate templateDef);
    }
}
