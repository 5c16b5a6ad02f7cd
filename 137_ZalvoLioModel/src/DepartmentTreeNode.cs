/*
 * A serializable node holding a department's Name, its own TypeID and its ParentID; callers set
 * all three.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（DepartmentTreeNode）
    /// </summary>
    [Serializable]
    public class DepartmentTreeNode
    {
        public string Name { get; set; }

        public string ParentID { get; set; }

        public string TypeID { get; set; }
    }
}
