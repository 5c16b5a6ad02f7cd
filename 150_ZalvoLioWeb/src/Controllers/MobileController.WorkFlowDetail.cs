/*
 * Builds the mobile workflow detail page. With a TypeID it loads the saved instance together with
 * its related units, linked workflows and attachments; without one it prepares a blank instance
 * for the given flow. It then decides between the edit and view paths, asks WorkFlowManager for
 * the node chain, and works out which node shows which form so that each form appears once per run
 * of nodes. Per-node write info, form data and audit records are put into lookups keyed by node ID
 * and passed to the view through ViewBag. For saved instances it also computes calculated fields
 * and the picture fields built from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using Newtonsoft.Json;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {

        [HttpGet]
        public ActionResult WorkFlowDetail(string TypeID, ZalvoLio.Model.CrmBizObjectType?objectA, string objectATypeId, string OP, int FlowID = 0, string FlowName = "", string returnUrl = "", string returnPage = "", string toDoType = "",string IsOnlyIncludeNotReadMessage="")
        {
            // Every failure inside, including a null nullable `.Value`, a missing form-data key or
            // a duplicate dictionary key, ends in the catch below and becomes an error-page
            // redirect.
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
                ViewBag.objectA = objectA;
                ViewBag.objectATypeId = objectATypeId;
                ViewBag.OP = OP;
                int curNodeId = 0;
                // Defaults of an empty JSON array let the view parse these lists even for a new
                // instance, where they are never filled.
                ViewBag.InterunitLst = "[]";
                ViewBag.WorkFlowLst = "[]";
                WorkFlowManager manager = new WorkFlowManager();
                WorkFlowInstanceInfo instance;
                if (!string.IsNullOrWhiteSpace(TypeID))
                {
                    instance = manager.GetWorkFlowInstanceByTypeId(TypeID);

                    List<InterunitInfo> interunits = manager.GetWorkFlowCoInterunitList(TypeID);
                    StringWriter writer = new StringWriter();
                    JsonSerializer serializer = new JsonSerializer();
                    // Each entry is projected to an anonymous `{id, name}` object so the
                    // serialized JSON holds only those two properties.
                    List<object> interunitItems = interunits.Select(item => new { id = item.TypeID, name = item.Name }).ToList<object>();
                    serializer.Serialize(writer, interunitItems);
                    ViewBag.InterunitLst = writer.ToString();
                    writer.Close();

                    List<WorkFlowInstanceInfo> workFlows = manager.GetWorkFlowCoWorkFlow(TypeID);
                    writer = new StringWriter();
                    serializer = new JsonSerializer();
                    List<object> workFlowItems = workFlows.Select(item => new { id = item.TypeID, name = item.Subject }).ToList<object>();
                    serializer.Serialize(writer, workFlowItems);
                    ViewBag.WorkFlowLst = writer.ToString();
                    writer.Close();

                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.WorkFlow, CobjectTypeID = TypeID });

                    int isEdit = 0;
                    int modifyFlag = 0;
                    int modifyState = 0;
                    // CheckModify reports through `isEdit` whether the current user may edit at
                    // this node, and that value picks the branch below. The instance's NodeID must
                    // be set, or `.Value` throws.
                    new WorkFlowManageDAL().CheckModify(instance.NodeID.Value, instance.TypeID, out isEdit, out modifyFlag, out modifyState);
                    instance.IsEdit = isEdit;
                    curNodeId = instance.NodeID.Value;
                }
                else
                {
                    // A new instance is always editable and has an empty TypeID, so the form-data
                    // and calculated-field steps further down are skipped for it.
                    instance = new WorkFlowInstanceInfo();
                    instance.TypeID = "";
                    instance.FlowID = FlowID;
                    // Subject example: on 5 March with FlowName "Leave" and user "Li" it becomes
                    // "3月5日【Leave】(Li)".
                    instance.Subject = DateTime.Now.Month + "月" + DateTime.Now.Day + "日【" + FlowName + "】(" + CurrentUserInfo.Name + ")";
                    instance.Department = CurrentUserInfo.DepartmentTypeId;
                    instance.DepartmentName = CurrentUserInfo.DepartmentName;
                    instance.IsEdit = 1;
                    DateTime now = DateTime.Now;
                    Random random = new Random();
                    // `random.Next(99)` returns 0 to 98 and is appended without padding, so the
                    // serial number is 14 digits plus one or two more.
                    instance.SerialNumber = now.ToString("yyyyMMddHHmmss") + random.Next(99);
                }

                int curFormId = 0;
                int curNodeType = 0;
                int isNodeHandled = 1;
                int curNodeStatus = 1;
                int isEnd = 0;
                string curNodeName = "";
                int canAudit = 0;
                int canReceive = 0;
                int action = 0;
                int signId = 0;
                int receiveId = 0;
                List<WorkFlowInstanceSteps> nodes = null;
                // On the edit path the current form, node and status come from the flow. The view
                // path forces `isEnd` to 1 and loads audit/receive permissions instead. The last
                // argument to GetWorkFlowProcessNode differs between the two paths, and end nodes
                // are dropped from both lists.
                if (instance.IsEdit == 1)
                {
                    manager.GetFormIdByCurFlow(instance.TypeID, instance.FlowID.Value, out curFormId, out curNodeId, out curNodeName, out curNodeType);
                    manager.GetStatusOfInstance(instance.TypeID, instance.FlowID.Value, out isNodeHandled, out curNodeStatus, out isEnd);
                    nodes = manager.GetWorkFlowProcessNode(instance.FlowID.Value, instance.TypeID, curNodeId, 0).FindAll(p => p.NodeType != WorkFlowNodeType.EndNode);
                }
                else
                {
                    isEnd = 1;
                    manager.GetWorkFlowProcessInfo(instance.TypeID, curNodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
                    nodes = manager.GetWorkFlowProcessNode(instance.FlowID.Value, instance.TypeID, curNodeId, 1).FindAll(p => p.NodeType != WorkFlowNodeType.EndNode);
                }

                // One entry per node holds the form that node displays. A node whose FormID is 0
                // inherits the form of the node before it.
                int[] showFormNodes = new int[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].FormID.Value != 0)
                    {
                        showFormNodes[i] = nodes[i].FormID.Value;
                    }
                    else
                    {
                        showFormNodes[i] = showFormNodes[i - 1];
                    }
                }
                // Walking backwards, each run of consecutive nodes with the same form keeps its
                // form ID only on the last node of the run and zeroes the earlier ones. Example:
                // [5,5,7,7,7] becomes [0,5,0,0,7]. The outer loop jumps to `j`, the first index
                // whose form differs, so each run is visited once.
                if (nodes.Count > 0)
                {
                    int j;
                    for (int i = nodes.Count - 1; i >= 0; i = j)
                    {
                        for (j = i - 1; j >= 0; j--)
                        {
                            if (showFormNodes[j] != showFormNodes[i])
                            {
                                break;
                            }
                            showFormNodes[j] = 0;
                        }
                    }
                    // When the last node's form is the current form, that entry is zeroed too.
                    // Continuing the example with curFormId 7, the result is [0,5,0,0,0].
                    if (curFormId != 0 && curFormId == showFormNodes[nodes.Count - 1])
                    {
                        showFormNodes[nodes.Count - 1] = 0;
                    }
                }
                ViewBag.ShowFormNodes = showFormNodes;

                Hashtable writeStepInfo = new Hashtable();
                Dictionary<int, List<MobileFormInfo>> forms = new Dictionary<int, List<MobileFormInfo>>();
                Dictionary<int, DataTable> childForms = new Dictionary<int, DataTable>();
                int index = 0;
                foreach (WorkFlowInstanceSteps node in nodes)
                {
                    // Hashtable.Add throws on a repeated NodeID, so the node list must not contain
                    // the same node twice.
                    writeStepInfo.Add(node.NodeID, manager.GetWriteInfoByPassNode(instance.TypeID, node.NodeID, node.NodeType));
                    if (showFormNodes[index] != 0)
                    {
                        List<MobileFormInfo> formInfos = new List<MobileFormInfo>();
                        DataTable childTable = new DataTable();
                        // Form data is loaded only for nonzero entries, keyed by form ID.
                        // Dictionary.Add throws if the same form ID survives in two separate runs.
                        // A child table is stored only when GetFormData returns one.
                        GetFormData(showFormNodes[index], TypeID, FormDataType.WorkFlow, out formInfos, out childTable);
                        forms.Add(showFormNodes[index], formInfos);
                        if (childTable != null)
                        {
                            childForms.Add(showFormNodes[index], childTable);
                        }
                    }
                    index++;
                }
                ViewBag.ChildForm = childForms;
                ViewBag.Form = forms;
                ViewBag.NodeList = nodes;
                ViewBag.htWriteStepInfo = writeStepInfo;

                // Audit records for the whole instance are grouped by node. Every node gets a
                // list, which is empty when no record matches it.
                List<WorkFlowInstanceStepInfo> auditInfos = manager.GetAuditInfoByTypeId(instance.TypeID);
                Hashtable auditStepInfo = new Hashtable();
                foreach (WorkFlowInstanceSteps node in ViewBag.NodeList)
                {
                    List<WorkFlowInstanceStepInfo> stepInfos = new List<WorkFlowInstanceStepInfo>();
                    foreach (WorkFlowInstanceStepInfo info in auditInfos)
                    {
                        if (node.NodeID == info.NodeID)
                        {
                            stepInfos.Add(info);
                        }
                    }
                    auditStepInfo.Add(node.NodeID, stepInfos);
                }
                ViewBag.htAuditStepInfo = auditStepInfo;
                ViewBag.CurFormId = curFormId;
                ViewBag.CurNodeId = curNodeId;
                ViewBag.CurNodeName = curNodeName;
                ViewBag.CurNodeType = curNodeType;
                ViewBag.IsNodeHandled = isNodeHandled;
                ViewBag.CurNodeStatus = curNodeStatus;
                ViewBag.IsEnd = isEnd;
                ViewBag.CanAudit = canAudit;
                ViewBag.CanReceive = canReceive;
                ViewBag.Action = action;
                ViewBag.SignId = signId;
                ViewBag.ReceiveId = receiveId;
                // Empty strings are the fallback the view receives when the instance has no
                // TypeID; otherwise they are replaced by per-node dictionaries.
                ViewBag.MathField = "";
                ViewBag.PicField = "";

                if (!string.IsNullOrWhiteSpace(instance.TypeID))
                {
                    // formsData is indexed first by form key and then by field name. Every
                    // reference in a field definition must exist in it, or the lookup throws.
                    Dictionary<string, Dictionary<string, object>> formsData = manager.GetFormsDataByInstance(instance.TypeID);
                    Dictionary<int?, List<WorkFlowNewField>> mathFields = new Dictionary<int?, List<WorkFlowNewField>>();
                    Dictionary<int?, List<WorkFlowNewField>> picFields = new Dictionary<int?, List<WorkFlowNewField>>();
                    List<WorkFlowNewField> newFields = manager.GetNewFiledsByWF(instance.FlowID.Value);
                    string expression = "";
                    string fieldText = "";
                    foreach (WorkFlowInstanceSteps node in ViewBag.NodeList)
                    {
                        List<WorkFlowNewField> nodeMathFields = new List<WorkFlowNewField>();
                        List<WorkFlowNewField> nodePicFields = new List<WorkFlowNewField>();
                        foreach (WorkFlowNewField field in newFields)
                        {
                            if (node.NodeID == field.NodeID)
                            {
                                // Both accumulators are reset for each field, so one field's
                                // expression never leaks into the next.
                                expression = "";
                                fieldText = "";
                                if (field.FieldType == WFNewFieldType.MathField)
                                {
                                    // Each `&`-separated part of a field definition is either a
                                    // `field~formKey` reference or literal text such as an
                                    // operator. Example: "Price~F1&*&Qty~F1" with Price "2.5" and
                                    // Qty "4" gives expression "2.5*4" and display text
                                    // "Price*Qty".
                                    foreach (string part in field.dataVal.Split('&'))
                                    {
                                        string[] pair = part.Split('~');
                                        if (pair.Length == 2)
                                        {
                                            string value = formsData[pair[1]][pair[0]].ToString();
                                            if (field.ResultType == WFMathFieldResultType.Number)
                                            {
                                                // Numeric results need each referenced value checked
                                                // by ToNumericOperand, which turns a blank value
                                                // into "0".
                                                expression += ToNumericOperand(value);
                                            }
                                            else
                                            {
                                                expression += value;
                                            }
                                            fieldText += pair[0];
                                        }
                                        else
                                        {
                                            if (field.ResultType == WFMathFieldResultType.Number)
                                            {
                                                expression += part;
                                            }
                                            else
                                            {
                                                // Non-numeric results join literal parts with an
                                                // "@#" prefix instead of evaluating them, and their
                                                // Result is fixed to "0" below.
                                                expression = expression + "@#" + part;
                                            }
                                            fieldText += part;
                                        }
                                    }
                                    if (field.ResultType == WFMathFieldResultType.Number)
                                    {
                                        // Only numeric expressions are evaluated. The field object
                                        // from `newFields` is changed in place, so its Result and
                                        // dataText travel with it into `nodeMathFields`.
                                        field.Result = Evaluator.Eval(expression).ToString();
                                    }
                                    else
                                    {
                                        field.Result = "0";
                                    }
                                    field.dataText = fieldText;
                                    nodeMathFields.Add(field);
                                }
                                else
                                {
                                    // Picture-field parts have the form `name~source~flag` and
                                    // must have at least three pieces. With flag "1", `source` is
                                    // a form key and the value is read from formsData. With any
                                    // other flag, the value is taken from a calculated field of
                                    // this node whose name and node name match.
                                    foreach (string part in field.dataVal.Split('&'))
                                    {
                                        string[] pair = part.Split('~');
                                        if (pair[2] == "1")
                                        {
                                            // Example: the part "Amount~F1~1" with Amount "30"
                                            // appends "Amount," to PicFieldList and "Amount=30&"
                                            // to PicFieldDic.
                                            field.PicFieldList = field.PicFieldList + pair[0] + ",";
                                            field.PicFieldDic = field.PicFieldDic + pair[0] + "=" + formsData[pair[1]][pair[0]].ToString() + "&";
                                        }
                                        else
                                        {
                                            // Only calculated fields that come earlier in
                                            // `newFields` for this node are in `nodeMathFields` at
                                            // this point, so a picture field only finds a
                                            // calculated field listed before it.
                                            foreach (WorkFlowNewField mathField in nodeMathFields)
                                            {
                                                if (pair[0] == mathField.NewFieldName && pair[1] == mathField.NodeName)
                                                {
                                                    field.PicFieldList = field.PicFieldList + pair[0] + ",";
                                                    field.PicFieldDic = field.PicFieldDic + pair[0] + "=" + mathField.Result + "&";
                                                }
                                            }
                                        }
                                    }
                                    nodePicFields.Add(field);
                                }
                            }
                        }
                        // Every node gets an entry, which is an empty list when no new fields
                        // belong to it, so the view can index by any node ID.
                        mathFields.Add(node.NodeID, nodeMathFields);
                        picFields.Add(node.NodeID, nodePicFields);
                    }
                    ViewBag.MathField = mathFields;
                    ViewBag.PicField = picFields;
                }
                return View(instance);
            }
            catch (Exception ex)
            {
                // The exception message is passed straight to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Checks one operand of a numeric calculated field before it is put into the expression
        /// string.
        /// </summary>
        private static string ToNumericOperand(string value)
        {
            double number;
            // Blank or whitespace-only input counts as zero. Otherwise the value must parse as an
            // invariant-culture float: "1e3" and "-2.5" pass, while "1,000" fails because
            // NumberStyles.Float does not allow thousands separators.
            if (value.Trim().Length == 0 || double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                // A valid value is returned as given, not reparsed or trimmed, so its original
                // text goes into the expression.
                return value.Trim().Length == 0 ? "0" : value;
            }
            // The exception is caught by WorkFlowDetail and shown on the error page instead of
            // evaluating a malformed expression.
            throw new FormatException("A calculated field refers to a value that is not a number.");
        }
    }
}
