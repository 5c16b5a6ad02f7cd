/*
 * Turns DataTable query results for a workflow designer into XML strings. Each public static
 * method opens an items root, writes one item element per row in table row order, copies named
 * columns into child elements, and closes the root. Free-text columns pass through htmlEncode;
 * other columns are appended as their ToString() text. Some methods first write a NodeID or
 * NodeFlowId element ahead of the items. The methods share no state: each builds its own
 * StringBuilder, so they can be called in any order.
 */
using System;

using System.Text;
using System.Data;
using System.Collections;

namespace ZalvoLio.BLL
{
	/// <summary>
	/// 工作流程设计器处理类
	/// </summary>
	public class WFDesigner
	{
        /// <summary>
        /// Delegates to HttpServerUtility.HtmlEncode through HttpContext.Current, so any method
        /// that reaches this call needs an active ASP.NET request; without one, Current is null and
        /// the call throws. Encoding turns characters such as &lt;, &gt; and &amp; into entities,
        /// so text from the database cannot break the surrounding XML.
        /// </summary>
        private static String htmlEncode(String s)
        {
            return System.Web.HttpContext.Current.Server.HtmlEncode(s);
        }
        /// <summary>
        /// Writes ID, Name and TypeID for each row; an empty table gives just
        /// "&lt;items&gt;&lt;/items&gt;".
        /// </summary>
        public static string GetWorkFlowTypeToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            // DataRow indexers throw ArgumentException when a named column is missing, so the
            // caller's query must return every column read below; a DBNull value becomes an empty
            // element.
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("<TypeID>" + dr["TypeID"].ToString() + "</TypeID>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Each row carries both flow-level columns and one node's columns, so a flow with three
        /// nodes yields three items that repeat the same FlowID, FlowName and other flow values.
        /// </summary>
        public static string GetWorkFlowInfoToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<FlowID>" + dr["FlowID"].ToString() + "</FlowID>");
                sb.Append("<FlowName>" + htmlEncode(dr["FlowName"].ToString()) + "</FlowName>");
                sb.Append("<Description>" + htmlEncode(dr["Description"].ToString()) + "</Description>");
                sb.Append("<FlowType>" + dr["FlowType"].ToString() + "</FlowType>");
                sb.Append("<Type>" + dr["Type"].ToString() + "</Type>");
                sb.Append("<TypeName>" + htmlEncode(dr["TypeName"].ToString()) + "</TypeName>");
                sb.Append("<IsNew>" + dr["IsNew"].ToString() + "</IsNew>");
                sb.Append("<IsDraft>" + dr["IsDraft"].ToString() + "</IsDraft>");

                // The node-level part of the item starts here: position, type, audit and writer
                // settings, and timeout settings, all written raw except the two label texts.
                sb.Append("<NodeID>" + dr["NodeID"].ToString() + "</NodeID>");
                sb.Append("<NodeName>" + htmlEncode(dr["NodeName"].ToString()) + "</NodeName>");
                sb.Append("<LocationX>" + dr["LocationX"].ToString() + "</LocationX>");
                sb.Append("<LocationY>" + dr["LocationY"].ToString() + "</LocationY>");
                sb.Append("<NodeType>" + dr["NodeType"].ToString() + "</NodeType>");
                sb.Append("<AuditMode>" + dr["AuditMode"].ToString() + "</AuditMode>");
                sb.Append("<WritorMode>" + dr["WritorMode"].ToString() + "</WritorMode>");
                sb.Append("<AuditOrWritor>" + dr["AuditOrWritor"].ToString() + "</AuditOrWritor>");
                sb.Append("<NodeIdForWrite>" + dr["NodeIdForWrite"].ToString() + "</NodeIdForWrite>");
                sb.Append("<NodeIdForWriteLabel>" + htmlEncode(dr["NodeIdForWriteLabel"].ToString()) + "</NodeIdForWriteLabel>");
                sb.Append("<AllowDismiss>" + dr["AllowDismiss"].ToString() + "</AllowDismiss>");
                sb.Append("<IsDoTimeout>" + dr["IsDoTimeout"].ToString() + "</IsDoTimeout>");
                sb.Append("<TimeOutSpan>" + dr["TimeOutSpan"].ToString() + "</TimeOutSpan>");
                sb.Append("<TimeOutType>" + dr["TimeOutType"].ToString() + "</TimeOutType>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// The NodeID element is written as a sibling before the item elements and appears even
        /// when the table is empty, e.g. nodeid 5 with no rows gives
        /// "&lt;items&gt;&lt;NodeID&gt;5&lt;/NodeID&gt;&lt;/items&gt;".
        /// </summary>
        public static string GetFormByNodeToXML(int nodeid, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeID>" + nodeid + "</NodeID>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Same item shape as GetFormAllToXML, ID and encoded Name, with no node id in front.
        /// </summary>
        public static string GetFormsByIdsToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists per-field settings for one node; the IsShow, IsInput and IsAllowNull flags are
        /// written as the column values' ToString() text, so their format depends on the column
        /// type.
        /// </summary>
        public static string GetFieldsLimitToXML(int nodeid, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeID>" + nodeid + "</NodeID>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<FormID>" + dr["FormID"].ToString() + "</FormID>");
                sb.Append("<FormName>" + htmlEncode(dr["FormName"].ToString()) + "</FormName>");
                sb.Append("<FieldID>" + dr["FieldID"].ToString() + "</FieldID>");
                sb.Append("<FieldName>" + htmlEncode(dr["FieldName"].ToString()) + "</FieldName>");
                sb.Append("<IsShow>" + dr["IsShow"].ToString() + "</IsShow>");
                sb.Append("<IsInput>" + dr["IsInput"].ToString() + "</IsInput>");
                sb.Append("<IsAllowNull>" + dr["IsAllowNull"].ToString() + "</IsAllowNull>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// The tag names here are opName and flag, while the columns read are OpName and Flag, so a
        /// reader of this XML must use the lowercase tag names.
        /// </summary>
        public static string GetWritorsToXML(int nodeId, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            sb.Append("<NodeID>" + nodeId + "</NodeID>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<opName>" + htmlEncode(dr["OpName"].ToString()) + "</opName>");
                sb.Append("<flag>" + dr["Flag"].ToString() + "</flag>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds one item per auditor row for a node and can nest extra data inside it from the
        /// two hashtables. For a row with ID 7, HasCondition "1" and AuditorRange "0", the item
        /// holds ID through HasCondition, then one ConditionArray per row of conHashTab["7"], then
        /// one OperatorArray per row of examinerHashTab["7"], then AuditMode, ConditionText and
        /// OperatorMode. The arrays are repeated elements placed directly in the item, with no
        /// wrapper element around them.
        /// </summary>
        public static string GetExamerDetailToXML(int nodeid, DataTable dataTab, Hashtable conHashTab, Hashtable examinerHashTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeID>" + nodeid + "</NodeID>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<AuditorRange>" + dr["AuditorRange"].ToString() + "</AuditorRange>");
                sb.Append("<AuditorValue>" + dr["AuditorValue"].ToString() + "</AuditorValue>");
                sb.Append("<AuditorValueText>" + htmlEncode(dr["AuditorValueText"].ToString()) + "</AuditorValueText>");
                sb.Append("<OrderNum>" + dr["OrderNum"].ToString() + "</OrderNum>");
                sb.Append("<HasCondition>" + dr["HasCondition"].ToString() + "</HasCondition>");
                // The test compares text, so only a value whose ToString() is exactly "1" adds
                // condition elements; any other value, including an empty DBNull, skips them.
                if (dr["HasCondition"].ToString() == "1")
                {
                    // The hashtable is keyed by the row ID as a string, not as a number. It must
                    // hold a DataTable under that key: a missing key or a value of another type
                    // leaves conDataTab null, and the foreach below then throws
                    // NullReferenceException.
                    DataTable conDataTab = conHashTab[dr["ID"].ToString()] as DataTable;

                    foreach (DataRow conDr in conDataTab.Rows)
                    {
                        sb.Append("<ConditionArray>");
                        sb.Append("<Type>" + conDr["Type"].ToString() + "</Type>");
                        // The FormID column is written under a FormId tag, so the casing differs
                        // between column and element.
                        sb.Append("<FormId>" + conDr["FormID"].ToString() + "</FormId>");
                        sb.Append("<FieldName>" + htmlEncode(conDr["FieldName"].ToString()) + "</FieldName>");
                        sb.Append("<Condition>" + conDr["Condition"].ToString() + "</Condition>");
                        sb.Append("<DataValue>" + htmlEncode(conDr["DataValue"].ToString()) + "</DataValue>");
                        sb.Append("</ConditionArray>");
                    }
                }
                // Only rows whose AuditorRange text is exactly "0" get OperatorArray elements, and
                // examinerHashTab must then hold a DataTable under the same ID string, for the
                // same reason as the condition lookup above.
                if (dr["AuditorRange"].ToString() == "0")
                {
                    DataTable examinerDataTab = examinerHashTab[dr["ID"].ToString()] as DataTable;
                    foreach (DataRow examinerDr in examinerDataTab.Rows)
                    {
                        sb.Append("<OperatorArray>");
                        sb.Append("<UserID>" + examinerDr["UserID"].ToString() + "</UserID>");
                        sb.Append("<UserName>" + htmlEncode(examinerDr["UserName"].ToString()) + "</UserName>");
                        // This NodeID comes from the examiner row and sits inside OperatorArray,
                        // so it is separate from the NodeID written at the top of the document.
                        sb.Append("<NodeID>" + examinerDr["NodeID"].ToString() + "</NodeID>");
                        sb.Append("<GoBack>" + examinerDr["GoBack"].ToString() + "</GoBack>");
                        sb.Append("<Cancel>" + examinerDr["Cancel"].ToString() + "</Cancel>");
                        sb.Append("<Pass>" + examinerDr["Pass"].ToString() + "</Pass>");
                        sb.Append("<Appoint>" + examinerDr["Appoint"].ToString() + "</Appoint>");
                        sb.Append("<Sort>" + examinerDr["Sort"].ToString() + "</Sort>");
                        sb.Append("<Flag>" + examinerDr["Flag"].ToString() + "</Flag>");
                        sb.Append("</OperatorArray>");
                    }
                }
                // These three fields come after any arrays, so within an item their position
                // depends on how many ConditionArray and OperatorArray elements were written
                // before them.
                sb.Append("<AuditMode>" + dr["AuditMode"].ToString() + "</AuditMode>");
                sb.Append("<ConditionText>" + htmlEncode(dr["ConditionText"].ToString()) + "</ConditionText>");
                sb.Append("<OperatorMode>" + dr["OperatorMode"].ToString() + "</OperatorMode>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists the new fields recorded for one node; the NewFieldName and dataVal texts are
        /// encoded and the type columns are written raw.
        /// </summary>
        public static string GetNewFieldsToXML(int nodeid, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeID>" + nodeid + "</NodeID>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<NewFieldName>" + htmlEncode(dr["NewFieldName"].ToString()) + "</NewFieldName>");
                sb.Append("<Type>" + dr["Type"].ToString() + "</Type>");
                sb.Append("<dataVal>" + htmlEncode(dr["dataVal"].ToString()) + "</dataVal>");
                sb.Append("<ResultType>" + dr["ResultType"].ToString() + "</ResultType>");
                sb.Append("<PicType>" + dr["PicType"].ToString() + "</PicType>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// One item per row, carrying the row ID, the sNodeID and dNodeID columns as they stand,
        /// and the HasCondition flag.
        /// </summary>
        public static string GetNodeFlowByWFToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<sNodeID>" + dr["sNodeID"].ToString() + "</sNodeID>");
                sb.Append("<dNodeID>" + dr["dNodeID"].ToString() + "</dNodeID>");
                sb.Append("<HasCondition>" + dr["HasCondition"].ToString() + "</HasCondition>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// The DataValue column is written under a Val tag, unlike GetExamerDetailToXML, which
        /// keeps the DataValue name for the same kind of value.
        /// </summary>
        public static string GetNodeFlowConditionToXML(int nodeFlowId, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeFlowId>"+nodeFlowId+"</NodeFlowId>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<FormID>" + dr["FormID"].ToString() + "</FormID>");
                sb.Append("<FieldName>" + htmlEncode(dr["FieldName"].ToString()) + "</FieldName>");
                sb.Append("<Condition>" + dr["Condition"].ToString() + "</Condition>");
                sb.Append("<Val>" + htmlEncode(dr["DataValue"].ToString()) + "</Val>");
                sb.Append("<Type>" + dr["Type"].ToString() + "</Type>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes one LocationX and LocationY pair per row under the given NodeFlowId, so row order
        /// in the table sets the order of the points in the output.
        /// </summary>
        public static string GetZPointToXML(int nodeFlowId, DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items><NodeFlowId>" + nodeFlowId + "</NodeFlowId>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<LocationX>" + dr["LocationX"].ToString() + "</LocationX>");
                sb.Append("<LocationY>" + dr["LocationY"].ToString() + "</LocationY>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Same shape as GetFormsByIdsToXML; the two differ only in which table the caller passes
        /// in.
        /// </summary>
        public static string GetFormAllToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Each field item also carries its form's ID and name, so fields from several forms can
        /// share one list; DefaultValueArray is encoded as one text value and is not split here.
        /// </summary>
        public static string GetFieldsByFormsToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("<DisplayName>" + htmlEncode(dr["DisplayName"].ToString()) + "</DisplayName>");
                sb.Append("<FormID>" + dr["FormID"].ToString() + "</FormID>");
                sb.Append("<FormName>" + htmlEncode(dr["FormName"].ToString()) + "</FormName>");
                sb.Append("<ShowType>" + dr["ShowType"].ToString() + "</ShowType>");
                sb.Append("<DefaultValueArray>" + htmlEncode(dr["DefaultValueArray"].ToString()) + "</DefaultValueArray>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// ParentID is copied as it stands, so the caller rebuilds any hierarchy from the flat list
        /// of items.
        /// </summary>
        public static string WFGetDepartmentsToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("<TypeID>" + dr["TypeID"].ToString() + "</TypeID>");
                sb.Append("<ParentID>" + dr["ParentID"].ToString() + "</ParentID>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Items carry only Name and TypeID, with no ID element, unlike the other lists.
        /// </summary>
        public static string WFGetDutysToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("<TypeID>" + dr["TypeID"].ToString() + "</TypeID>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// TypeID is written before Name here, the reverse of the order in the other ID and Name
        /// lists.
        /// </summary>
        public static string GetObjectsByIdsToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");
                sb.Append("<TypeID>" + dr["TypeID"].ToString() + "</TypeID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");
                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// A positive flowId counts as success and is echoed in ErrCode with an empty ErrMsg, e.g.
        /// 12 gives
        /// "&lt;items&gt;&lt;ErrCode&gt;12&lt;/ErrCode&gt;&lt;ErrMsg&gt;&lt;/ErrMsg&gt;&lt;/items&gt;".
        /// Zero or a negative value gives ErrCode -1 and the encoded errorMsg, so readers tell
        /// success from failure by ErrCode being greater than zero.
        /// </summary>
        public static string WFDesignSaveToXML(int flowId,string errorMsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");            
            if (flowId>0)
            {
                sb.Append("<ErrCode>" + flowId + "</ErrCode><ErrMsg></ErrMsg>");
            }
            else
            {
                sb.Append("<ErrCode>-1</ErrCode><ErrMsg>" + htmlEncode(errorMsg) + "</ErrMsg>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same ID and lowercase opName item shape as GetWritorsToXML, without the flag
        /// element or a leading NodeID.
        /// </summary>
        public static string WFGetLimitTempletToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<opName>" + htmlEncode(dr["OpName"].ToString()) + "</opName>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Same output shape as WFGetLimitTempletToXML; only the source table differs.
        /// </summary>
        public static string WFGetOperatorsToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<opName>" + htmlEncode(dr["OpName"].ToString()) + "</opName>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes ID and encoded Name, reading a Name column instead of OpName.
        /// </summary>
        public static string WFGetOperatorStyleToXML(DataTable dataTab)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            foreach (DataRow dr in dataTab.Rows)
            {
                sb.Append("<item>");

                sb.Append("<ID>" + dr["ID"].ToString() + "</ID>");
                sb.Append("<Name>" + htmlEncode(dr["Name"].ToString()) + "</Name>");

                sb.Append("</item>");
            }
            sb.Append("</items>");
            return sb.ToString();
        }
        /// <summary>
        /// Wraps one integer in a single item with no row loop, e.g. 1 gives
        /// "&lt;items&gt;&lt;item&gt;1&lt;/item&gt;&lt;/items&gt;".
        /// </summary>
        public static string GetWorkflowUsingToXML(int isUsing)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<items>");
            sb.Append("<item>" + isUsing + "</item>");
            sb.Append("</items>");
            return sb.ToString();
        }
	}
}
