/*
 * Saves the field layout of a custom report. The row, state and column field lists are flattened
 * into one list of CustomFormReportFieldInfo entries, which
 * CustomReportTemplateManagerDAL.InsertTemplate stores in a single call. CrmCustomException passes
 * through, and anything else is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class CustomReportTemplateManager : CrmBllBase
    {
        public void Edit(int reportId, int formId, List<CustomReportFieldInfo> rowField, List<CustomReportFieldInfo> stateField, List<CustomReportFieldInfo> colField)
        {
            try
            {
                var li=new List<CustomFormReportFieldInfo>();
                if (rowField != null && rowField.Count > 0)
                {
                    // SortOrder restarts at 0 for each group, and Attribute tells the groups
                    // apart. Example: two row fields and one column field give (Row,0), (Row,1),
                    // (Col,0).
                    int i = 0;
                    foreach (var t in rowField)
                    {
                        // t.ID must have a value. A null ID throws InvalidOperationException,
                        // which the outer catch turns into a ProgramException.
                        li.Add(new CustomFormReportFieldInfo { MasterID=reportId, FormID = formId, FieldID = t.ID.Value, SortOrder = i, Attribute = (int)ReportDataType.Row, sumFlag = (int)ReportFieldSumFlag.None });
                        i++;
                    }
                }
                if (stateField != null && stateField.Count > 0)
                {
                    int i = 0;
                    foreach (var t in stateField)
                    {
                        li.Add(new CustomFormReportFieldInfo { MasterID=reportId, FormID = formId, FieldID = t.ID.Value, SortOrder = i, Attribute = (int)ReportDataType.State, sumFlag = (int)ReportFieldSumFlag.None });
                        i++;
                    }
                }
                if (colField != null && colField.Count > 0)
                {
                    int i = 0;
                    foreach (var t in colField)
                    {
                        li.Add(new CustomFormReportFieldInfo { MasterID=reportId,FormID=formId,FieldID=t.ID.Value,SortOrder=i, Attribute=(int)ReportDataType.Col, sumFlag=(int)ReportFieldSumFlag.None });
                        i++;
                    }
                }
                CustomReportTemplateManagerDAL templateDAL = new CustomReportTemplateManagerDAL();
                // Null or empty lists add nothing, so InsertTemplate can receive an empty list.
                templateDAL.InsertTemplate(li);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
