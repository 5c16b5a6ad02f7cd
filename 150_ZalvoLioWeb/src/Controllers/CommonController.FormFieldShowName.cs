/*
 * Builds two maps from stored column names to display labels for a posted form id and field type,
 * one for main fields and one for detail fields, and returns both as JSON. The customer, contact,
 * reservation and product types read the system list fields of fixed template 1 for their business
 * object, split them by isDetail and never use formid. The case type loads the form, reads
 * service-record template fields from that form's own template, then adds the form's own fields.
 * Any other type takes both maps from the form's fields. An exception on any path is turned into
 * an error JSON result instead.
 */
using System;
using System.Web.Mvc;
using System.Data.OleDb;
using System.Data.SqlClient;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using DoddleReport;
using DoddleReport.OpenXml;
using ZalvoLio.Frame.Configuration;
using System.Web;
using ZalvoLio.OA;
using System.ComponentModel;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Common.Resources;
using ZalvoLio.ProductModules;
using ZalvoLio.Comment;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// 通过表单编号获取表单字段的名称（用于查重查时显示中文字段名）
        /// </summary>
        /// <param name="formid"></param>
        /// <returns></returns>
        [HttpPost]
        public CrmJsonResult GetFormFieldShowName(int formid, FormFieldType fieldType)
        {
            // Everything, including the lookups and dictionary inserts, sits inside this try, so a
            // failure in any branch returns CrmJson(ex) rather than a partial pair of maps.
            try
            {
                // The form manager is used only by the case and default branches; the four
                // fixed-object branches ignore formid entirely.
                var formManager = new FormManage();
                // The template field manager supplies the field lists for the customer, contact,
                // reservation, product and case branches.
                var templateFieldManager = new TemplateFieldManager();
                // Main field labels keyed by column name; this is serialized as mainFields. When a
                // name repeats, the first label stays.
                var dicFields = new Dictionary<string, string>();
                // Detail field labels keyed by column name; this is serialized as detailFields.
                // The case branch never fills it, so it goes out empty for that type.
                var dicDetailFields = new Dictionary<string, string>();
                // Only one branch runs, and each fills the two maps from its own source. Both maps
                // start empty, so a branch that finds nothing still returns two empty objects.
                switch (fieldType)
                {
                    // The filter is the same in all four fixed-object branches apart from
                    // CobjectType, and TemplateId is pinned to 1.
                    case FormFieldType.Customer:
                        {
                            //客户
                            var fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                            {
                                CobjectType = CrmBizObjectType.Customer_Record,
                                FieldTemplateKeyType = FieldTemplateKeyType.Reservation,
                                FieldType = FieldTemplateFieldType.System,
                                TemplateUsedType = FieldTemplateUsedType.List,
                                TemplateId = 1
                            });
                            // Items are routed by isDetail. Any value other than 1, including 0,
                            // lands in the main map, and only exactly 1 lands in the detail map.
                            foreach (var item in fieldList)
                            {
                                if (item.isDetail != 1)
                                {
                                    // Checking ContainsKey before Add keeps the first label for a
                                    // repeated column name. Dictionary.Add would otherwise throw
                                    // on the duplicate and send the whole request to the catch
                                    // block. A null CoTableField would still throw here.
                                    if (!dicFields.ContainsKey(item.CoTableField))
                                    {
                                        // The label is the result of ViewHelper.IsNull over
                                        // TagObjectValue and OldTagObjectName for this template
                                        // item.
                                        dicFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                    }
                                }
                                else
                                {
                                    // The else branch is reached only when isDetail equals 1, so
                                    // this test always holds there.
                                    if (item.isDetail == 1)
                                    {
                                        if (!dicDetailFields.ContainsKey(item.CoTableField))
                                        {
                                            dicDetailFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    // This branch differs from the customer branch only in the business object
                    // type, CrmBizObjectType.LinkMan. The split by isDetail and the deduplication
                    // are the same.
                    case FormFieldType.Contact:
                        {
                            //联系人
                            var fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                            {
                                CobjectType = CrmBizObjectType.LinkMan,
                                FieldTemplateKeyType = FieldTemplateKeyType.Reservation,
                                FieldType = FieldTemplateFieldType.System,
                                TemplateUsedType = FieldTemplateUsedType.List,
                                TemplateId = 1
                            });
                            foreach (var item in fieldList)
                            {
                                if (item.isDetail != 1)
                                {
                                    if (!dicFields.ContainsKey(item.CoTableField))
                                    {
                                        dicFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                    }
                                }
                                else
                                {
                                    if (item.isDetail == 1)
                                    {
                                        if (!dicDetailFields.ContainsKey(item.CoTableField))
                                        {
                                            dicDetailFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    // This branch follows the same steps for the SysReservation object type, still
                    // with template 1.
                    case FormFieldType.Reservation:
                        {
                            //预约
                            var fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                            {
                                CobjectType = CrmBizObjectType.SysReservation,
                                FieldTemplateKeyType = FieldTemplateKeyType.Reservation,
                                FieldType = FieldTemplateFieldType.System,
                                TemplateUsedType = FieldTemplateUsedType.List,
                                TemplateId = 1
                            });
                            foreach (var item in fieldList)
                            {
                                if (item.isDetail != 1)
                                {
                                    if (!dicFields.ContainsKey(item.CoTableField))
                                    {
                                        dicFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                    }
                                }
                                else
                                {
                                    if (item.isDetail == 1)
                                    {
                                        if (!dicDetailFields.ContainsKey(item.CoTableField))
                                        {
                                            dicDetailFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    // This branch follows the same steps for the Product object type, still with
                    // template 1.
                    case FormFieldType.Product:
                        {
                            //产品
                            var fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                            {
                                CobjectType = CrmBizObjectType.Product,
                                FieldTemplateKeyType = FieldTemplateKeyType.Reservation,
                                FieldType = FieldTemplateFieldType.System,
                                TemplateUsedType = FieldTemplateUsedType.List,
                                TemplateId = 1
                            });
                            foreach (var item in fieldList)
                            {
                                if (item.isDetail != 1)
                                {
                                    if (!dicFields.ContainsKey(item.CoTableField))
                                    {
                                        dicFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                    }
                                }
                                else
                                {
                                    if (item.isDetail == 1)
                                    {
                                        if (!dicDetailFields.ContainsKey(item.CoTableField))
                                        {
                                            dicDetailFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    // In the case branch, every field goes into the main map, whatever its
                    // isDetail value.
                    case FormFieldType.Case:
                        {
                            // The form supplies the template id, so the fields come from the
                            // form's own template instead of the fixed template 1.
                            var form = formManager.GetForm(formid);
                            // When no form is found for formid, nothing is added and the result is
                            // two empty maps rather than an error.
                            if (form != null)
                            {
                                // The filter uses form.CoTempleteID as TemplateId. For example, a
                                // form on template 7 yields the ServiceRecord system list fields
                                // of template 7.
                                var fieldList = templateFieldManager.GetFieldList(new FieldTemplateListQueryFilter()
                                {
                                    CobjectType = CrmBizObjectType.ServiceRecord,
                                    FieldTemplateKeyType = FieldTemplateKeyType.Reservation,
                                    FieldType = FieldTemplateFieldType.System,
                                    TemplateUsedType = FieldTemplateUsedType.List,
                                    TemplateId = form.CoTempleteID
                                });
                                // Template fields are added first, so their labels take precedence
                                // over form fields. For example, if both sources have a column
                                // named "Title", the template label is kept and the form's display
                                // name is skipped.
                                foreach (var item in fieldList)
                                {
                                    if (!dicFields.ContainsKey(item.CoTableField))
                                    {
                                        dicFields.Add(item.CoTableField, ViewHelper.IsNull(item.TagObjectValue, item.OldTagObjectName));
                                    }
                                }
                                // The form fields fetched with second argument 0 fill in names
                                // that the template did not supply. Those fetched with 1 are not
                                // read in this branch.
                                foreach (var f in formManager.GetFormFields(formid, 0))
                                {
                                    if (!dicFields.ContainsKey(f.FieldName))
                                    {
                                        // The label is ViewHelper.IsNull over DisplayName and
                                        // FieldName, so the column name itself is the other
                                        // candidate for the label.
                                        dicFields.Add(f.FieldName, ViewHelper.IsNull(f.DisplayName, f.FieldName));
                                    }
                                }
                            }

                            break;
                        }
                    // This branch covers every field type not handled above. It relies only on the
                    // form's fields and never checks whether the form exists.
                    default:
                        {
                            // Fields from the call with argument 0 fill the main map, with the
                            // first label for each name kept.
                            foreach (var f in formManager.GetFormFields(formid, 0))
                            {
                                if (!dicFields.ContainsKey(f.FieldName))
                                {
                                    dicFields.Add(f.FieldName, ViewHelper.IsNull(f.DisplayName, f.FieldName));
                                }
                            }
                            // Fields from the call with argument 1 fill the detail map,
                            // deduplicated separately. The same name can therefore appear in both
                            // maps with different labels.
                            foreach (var f in formManager.GetFormFields(formid, 1))
                            {
                                if (!dicDetailFields.ContainsKey(f.FieldName))
                                {
                                    dicDetailFields.Add(f.FieldName, ViewHelper.IsNull(f.DisplayName, f.FieldName));
                                }
                            }
                            break;
                        }
                }
                // The anonymous object's property names, mainFields and detailFields, become the
                // JSON keys the caller reads.
                return CrmJson(new { mainFields = dicFields, detailFields = dicDetailFields });
            }
            catch (Exception ex)
            {
                // Errors come back through the same CrmJson helper with the exception, so the
                // caller receives a JSON response in both the success and failure cases.
                return CrmJson(ex);
            }
        }

    }
}
