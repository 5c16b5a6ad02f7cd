using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;

using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 单位管理数据操作
    /// </summary>
    public class InterunitManageDAL : CrmDalBase
    {
        /// <summary>
        /// 创建交往单位
        /// </summary>
        /// <param name="newInfo">need Creator, CreateDate</param>
        /// <returns></returns>
        public int InsertInterunit(ref InterunitInfo newInfo)
        {

            // Binds the whole InterunitInfo field set to spCRM_InterunitAdd and returns the
            // procedure's RETURN status, not a row count. Zero is treated as success: only then is
            // the TypeID generated by the procedure copied back into newInfo, which is why the
            // argument is passed by ref. On a nonzero code newInfo.TypeID keeps whatever it held
            // before, so callers have to test the returned code before they use the id.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitAdd"))
                {
                    // SerialNumber and Description go through ReplaceSqlInjectChar, and Name goes
                    // through ReplaceJsonEscapeChar, before binding; the other strings are bound
                    // as they stand. UpdateInterunit applies the same three transformations, so a
                    // record saved first by create and later by edit is stored in the same form.
                    // Change both methods together if one of these steps is altered.
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.SerialNumber));
                    // The creator id comes from the current user held by the base class, not from
                    // newInfo, so no creator value on the model reaches this call whatever the
                    // summary's parameter note says.
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, StringExt.ReplaceJsonEscapeChar(newInfo.Name));
                    DbInstance.AddInParameter(cmd, "@chvTelephone", DbType.String, newInfo.Telephone);

                    DbInstance.AddInParameter(cmd, "@chvFax", DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(cmd, "@chvEmail", DbType.String, newInfo.Email);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.Description));

                    // Style and the eight c*TypeID values are bound as plain strings; this method
                    // makes no check on them before the call.
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, newInfo.Style);//交往单位类型
                    DbInstance.AddInParameter(cmd, "@c1TypeID", DbType.String, newInfo.c1TypeID);
                    DbInstance.AddInParameter(cmd, "@c2TypeID", DbType.String, newInfo.c2TypeID);
                    DbInstance.AddInParameter(cmd, "@c3TypeID", DbType.String, newInfo.c3TypeID);
                    DbInstance.AddInParameter(cmd, "@c4TypeID", DbType.String, newInfo.c4TypeID);
                    DbInstance.AddInParameter(cmd, "@c5TypeID", DbType.String, newInfo.c5TypeID);
                    DbInstance.AddInParameter(cmd, "@c6TypeID", DbType.String, newInfo.c6TypeID);
                    DbInstance.AddInParameter(cmd, "@c7TypeID", DbType.String, newInfo.c7TypeID);
                    DbInstance.AddInParameter(cmd, "@c8TypeID", DbType.String, newInfo.c8TypeID);

                    // Four Double values and thirty-five string fields map one-to-one onto
                    // @numDbl1–4 and @chvField1–35. These names have to match the procedure's
                    // declared parameters, and UpdateInterunit binds the identical list. Adding or
                    // removing a field therefore means editing the procedure, this method and
                    // UpdateInterunit together, or one of the two calls fails on a parameter
                    // mismatch.
                    DbInstance.AddInParameter(cmd, "@numDbl1", DbType.Double, newInfo.Dbl1);
                    DbInstance.AddInParameter(cmd, "@numDbl2", DbType.Double, newInfo.Dbl2);
                    DbInstance.AddInParameter(cmd, "@numDbl3", DbType.Double, newInfo.Dbl3);
                    DbInstance.AddInParameter(cmd, "@numDbl4", DbType.Double, newInfo.Dbl4);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(cmd, "@chvField16", DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(cmd, "@chvField17", DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(cmd, "@chvField18", DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(cmd, "@chvField19", DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(cmd, "@chvField20", DbType.String, newInfo.Field20);
                    DbInstance.AddInParameter(cmd, "@chvField21", DbType.String, newInfo.Field21);
                    DbInstance.AddInParameter(cmd, "@chvField22", DbType.String, newInfo.Field22);
                    DbInstance.AddInParameter(cmd, "@chvField23", DbType.String, newInfo.Field23);
                    DbInstance.AddInParameter(cmd, "@chvField24", DbType.String, newInfo.Field24);
                    DbInstance.AddInParameter(cmd, "@chvField25", DbType.String, newInfo.Field25);
                    DbInstance.AddInParameter(cmd, "@chvField26", DbType.String, newInfo.Field26);
                    DbInstance.AddInParameter(cmd, "@chvField27", DbType.String, newInfo.Field27);
                    DbInstance.AddInParameter(cmd, "@chvField28", DbType.String, newInfo.Field28);
                    DbInstance.AddInParameter(cmd, "@chvField29", DbType.String, newInfo.Field29);
                    DbInstance.AddInParameter(cmd, "@chvField30", DbType.String, newInfo.Field30);
                    DbInstance.AddInParameter(cmd, "@chvField31", DbType.String, newInfo.Field31);
                    DbInstance.AddInParameter(cmd, "@chvField32", DbType.String, newInfo.Field32);
                    DbInstance.AddInParameter(cmd, "@chvField33", DbType.String, newInfo.Field33);
                    DbInstance.AddInParameter(cmd, "@chvField34", DbType.String, newInfo.Field34);
                    DbInstance.AddInParameter(cmd, "@chvField35", DbType.String, newInfo.Field35);

                    // Five department slots follow, each a string paired with an Int32 range
                    // value: Department with DepartmentRange, then Department1 to Department4 with
                    // their own ranges, in that order.
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, newInfo.DepartmentRange);

                    DbInstance.AddInParameter(cmd, "@chvDepartment1", DbType.String, newInfo.Department1);
                    DbInstance.AddInParameter(cmd, "@intDepartment1Range", DbType.Int32, newInfo.Department1Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment2", DbType.String, newInfo.Department2);
                    DbInstance.AddInParameter(cmd, "@intDepartment2Range", DbType.Int32, newInfo.Department2Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment3", DbType.String, newInfo.Department3);
                    DbInstance.AddInParameter(cmd, "@intDepartment3Range", DbType.Int32, newInfo.Department3Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment4", DbType.String, newInfo.Department4);
                    DbInstance.AddInParameter(cmd, "@intDepartment4Range", DbType.Int32, newInfo.Department4Range);

                    // The modifier parameter receives the current user's display Name, not a
                    // TypeID, even when a record is created; the creator bound above is the TypeID
                    // of the same user.
                    DbInstance.AddInParameter(cmd, "@chvModifyer", DbType.String, base.CurrentUserInfo.Name);
                    // Output parameter sized for 100 characters that receives the new unit's
                    // TypeID; it is read further down only when the return code is zero.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 100);

                    //形式1查重用
                    DbInstance.AddInParameter(cmd, "@Classification4Name_DESCRIPTION", DbType.String, newInfo.Classification4Name_DESCRIPTION);

                    // Registers the procedure's RETURN value under the name @Error. That value is
                    // available only after ExecuteNonQuery has run, which is why it is read on the
                    // following lines and not earlier.
                    DbInstance.AddParameter(cmd, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(cmd);

                    // Worked case: a return of 0 copies @chvTypeID into newInfo.TypeID and returns
                    // 0; a return of 2 skips the copy and returns 2 unchanged, leaving the meaning
                    // of that code to the caller.
                    var errorCode = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));
                    if (errorCode == 0)
                    {
                        newInfo.TypeID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                    }
                    return errorCode;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is listed first and rethrown with a bare throw, keeping its
                // type and stack so callers can tell business errors apart. Without this clause
                // the general Exception handler below would log it and replace it with a
                // ProgramException.
                throw;
            }
            catch (DbException dbEx)
            {
                // Database failures are logged with the localized data-access prefix and the
                // exception's full text, then replaced by a ProgramException built from the
                // message alone. The original exception object is not handed to ProgramException,
                // so its stack trace is kept in the log entry rather than in the thrown exception.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a NullReferenceException from a null newInfo or a
                // missing current user, is logged under the unknown-error prefix and wrapped the
                // same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 批量创建交往单位
        /// </summary>
        /// <param name="bacthInfo">见<see cref=" ZalvoLio.Model.InterunitBacthInputInfo" /></param>
        /// <param name="successAmount">返回成功创建的个数</param>
        /// <returns></returns>
        public DataTable BatchInsertInterunit(InterunitBacthInputInfo bacthInfo, out int successAmount)
        {
            // Serialises the whole batch into one XML string and sends it in a single call to
            // spCRM_BacthAddInterunit, returning the procedure's first result table and its
            // @SuccessAmount output. The shape is Root, then BaseInfo with batch-wide attributes,
            // containing one CoObject element followed by one Interunit element per item. The
            // procedure receives only this text, so element names, nesting and order have to stay
            // in step with what it reads.
            try
            {
                // 512 is only the starting capacity; the builder grows as items are appended, so
                // large batches need no change here.
                var xmlSb = new StringBuilder(512);
                xmlSb.Append("<Root>");
                // BaseInfo is opened here and not closed until after the item loop, which makes
                // CoObject and the Interunit elements its children. The eight attributes carry
                // values that apply to the batch as a whole, so they are written once rather than
                // repeated inside every item.
                xmlSb.AppendFormat("<BaseInfo StyleTypeId=\"{0}\" DepartmentTypeId=\"{1}\" CreatorTypeID=\"{2}\" Classification1=\"{3}\" Classification2=\"{4}\" Classification3=\"{5}\" Classification4=\"{6}\"  TemplateId=\"{7}\">",
                    bacthInfo.StyleTypeId,
                    bacthInfo.DepartmentTypeId,
                    bacthInfo.CreatorTypeID,
                    bacthInfo.Classification1,
                    bacthInfo.Classification2,
                    bacthInfo.Classification3,
                    bacthInfo.Classification4,
                    bacthInfo.TemplateId
                    );
                // ContentLen is the character length of CoObjectContent, or 0 for null or empty:
                // content "hello" gives ContentLen="5". Type and CheckState are enum values
                // translated to their database strings by the two DBMap helpers, here the
                // Interunit object type and the Add check state.
                xmlSb.AppendFormat("<CoObject Type=\"{0}\" ContentLen=\"{1}\" CheckState=\"{2}\">",
                    CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit),
                    string.IsNullOrEmpty(bacthInfo.CoObjectContent) ? 0 : bacthInfo.CoObjectContent.Length,
                    CheckStateTypeDBMap.ToDBString(CheckStateType.Add)
                );
                // Subject and Content are wrapped in CDATA sections, so text containing < or & is
                // carried without entity escaping.
                xmlSb.AppendFormat("<Subject><![CDATA[{0}]]></Subject>", bacthInfo.CoObjectSubject);
                xmlSb.AppendFormat("<Content><![CDATA[{0}]]></Content>", bacthInfo.CoObjectContent);
                xmlSb.Append("</CoObject>");

                // Items is enumerated directly: an empty list yields a BaseInfo with no Interunit
                // elements, while a null list throws and surfaces as a ProgramException through
                // the general catch.
                foreach (var item in bacthInfo.Items)
                {
                    // Every Interunit element carries SerialNumber, Name and Telephone, even when
                    // a value is null, which AppendFormat writes as empty text inside the CDATA
                    // section.
                    xmlSb.Append("<Interunit>");
                    xmlSb.AppendFormat("<SerialNumber><![CDATA[{0}]]></SerialNumber>", item.SerialNumber);
                    xmlSb.AppendFormat("<Name><![CDATA[{0}]]></Name>", item.Name);
                    xmlSb.AppendFormat("<Telephone><![CDATA[{0}]]></Telephone>", item.Telephone);

                    // When LinkMan1 is null its six elements are left out entirely rather than
                    // written empty; LinkMan2 is handled the same way below, and this format
                    // carries no further contacts.
                    if (item.LinkMan1 != null)
                    {
                        xmlSb.AppendFormat("<LinkMan1Name><![CDATA[{0}]]></LinkMan1Name>", item.LinkMan1.Name);
                        // Sex is converted with ToString before formatting, so the string form of
                        // that property is what the procedure receives.
                        xmlSb.AppendFormat("<LinkMan1Sex><![CDATA[{0}]]></LinkMan1Sex>", item.LinkMan1.Sex.ToString());
                        xmlSb.AppendFormat("<LinkMan1Job><![CDATA[{0}]]></LinkMan1Job>", item.LinkMan1.Job);
                        xmlSb.AppendFormat("<LinkMan1Mobilephone><![CDATA[{0}]]></LinkMan1Mobilephone>", item.LinkMan1.Mobilephone);
                        xmlSb.AppendFormat("<LinkMan1OfficePhone><![CDATA[{0}]]></LinkMan1OfficePhone>", item.LinkMan1.OfficePhone);
                        xmlSb.AppendFormat("<LinkMan1PersonEMail><![CDATA[{0}]]></LinkMan1PersonEMail>", item.LinkMan1.PersonEMail);
                    }
                    if (item.LinkMan2 != null)
                    {
                        xmlSb.AppendFormat("<LinkMan2Name><![CDATA[{0}]]></LinkMan2Name>", item.LinkMan2.Name);
                        xmlSb.AppendFormat("<LinkMan2Sex><![CDATA[{0}]]></LinkMan2Sex>", item.LinkMan2.Sex.ToString());
                        xmlSb.AppendFormat("<LinkMan2Job><![CDATA[{0}]]></LinkMan2Job>", item.LinkMan2.Job);
                        xmlSb.AppendFormat("<LinkMan2Mobilephone><![CDATA[{0}]]></LinkMan2Mobilephone>", item.LinkMan2.Mobilephone);
                        xmlSb.AppendFormat("<LinkMan2OfficePhone><![CDATA[{0}]]></LinkMan2OfficePhone>", item.LinkMan2.OfficePhone);
                        xmlSb.AppendFormat("<LinkMan2PersonEMail><![CDATA[{0}]]></LinkMan2PersonEMail>", item.LinkMan2.PersonEMail);
                    }
                    // The item's element is closed after the optional contact groups, so contact
                    // elements sit inside the Interunit they belong to.
                    xmlSb.Append("</Interunit>");
                }

                // Closes BaseInfo before Root; the two closing tags have to stay in this order for
                // the document to be well-formed.
                xmlSb.Append("</BaseInfo>");
                xmlSb.Append("</Root>");

                // IsAutoBuildSerialNumber travels as its own Boolean parameter rather than inside
                // the XML, next to the XML text itself.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_BacthAddInterunit"))
                {
                    DbInstance.AddInParameter(cmd, "@IsAutoBuildSerialNumber", DbType.Boolean, bacthInfo.IsAutoBuildSerialNumber);
                    DbInstance.AddInParameter(cmd, "@InterunitXML", DbType.String, xmlSb.ToString());
                    // Output parameter for the number of units the procedure reports as created;
                    // its value is returned through successAmount.
                    DbInstance.AddOutParameter(cmd, "@SuccessAmount", DbType.Int32, 4);

                    // The data set is filled before the output parameter is read, because output
                    // values are populated only once the command's results have been consumed. The
                    // (int) cast is a direct unbox, so a DBNull in @SuccessAmount would throw and
                    // end up as a ProgramException.
                    var returnTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    successAmount = (int)DbInstance.GetParameterValue(cmd, "@SuccessAmount");

                    return returnTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改交往单位
        /// </summary>
        /// <param name="newInfo">need Modifyer</param>
        public int UpdateInterunit(InterunitInfo newInfo)
        {
            // Mirrors InsertInterunit against spCRM_InterunitEdit: the row to change is picked by
            // newInfo.TypeID, there is no creator and no output TypeID, and the RETURN status is
            // handed back without touching newInfo.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitEdit"))
                {
                    // TypeID is bound unchanged, while SerialNumber and Description go through
                    // ReplaceSqlInjectChar exactly as on the create path.
                    DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, newInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSerialNumber", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.SerialNumber));
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, StringExt.ReplaceJsonEscapeChar(newInfo.Name));
                    DbInstance.AddInParameter(cmd, "@chvTelephone", DbType.String, newInfo.Telephone);

                    DbInstance.AddInParameter(cmd, "@chvFax", DbType.String, newInfo.Fax);
                    DbInstance.AddInParameter(cmd, "@chvEmail", DbType.String, newInfo.Email);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.Description));

                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, newInfo.Style);
                    DbInstance.AddInParameter(cmd, "@c1TypeID", DbType.String, newInfo.c1TypeID);
                    DbInstance.AddInParameter(cmd, "@c2TypeID", DbType.String, newInfo.c2TypeID);
                    DbInstance.AddInParameter(cmd, "@c3TypeID", DbType.String, newInfo.c3TypeID);
                    DbInstance.AddInParameter(cmd, "@c4TypeID", DbType.String, newInfo.c4TypeID);
                    DbInstance.AddInParameter(cmd, "@c5TypeID", DbType.String, newInfo.c5TypeID);
                    DbInstance.AddInParameter(cmd, "@c6TypeID", DbType.String, newInfo.c6TypeID);
                    DbInstance.AddInParameter(cmd, "@c7TypeID", DbType.String, newInfo.c7TypeID);
                    DbInstance.AddInParameter(cmd, "@c8TypeID", DbType.String, newInfo.c8TypeID);

                    DbInstance.AddInParameter(cmd, "@numDbl1", DbType.Double, newInfo.Dbl1);
                    DbInstance.AddInParameter(cmd, "@numDbl2", DbType.Double, newInfo.Dbl2);
                    DbInstance.AddInParameter(cmd, "@numDbl3", DbType.Double, newInfo.Dbl3);
                    DbInstance.AddInParameter(cmd, "@numDbl4", DbType.Double, newInfo.Dbl4);
                    DbInstance.AddInParameter(cmd, "@chvField1", DbType.String, newInfo.Field1);
                    DbInstance.AddInParameter(cmd, "@chvField2", DbType.String, newInfo.Field2);
                    DbInstance.AddInParameter(cmd, "@chvField3", DbType.String, newInfo.Field3);
                    DbInstance.AddInParameter(cmd, "@chvField4", DbType.String, newInfo.Field4);
                    DbInstance.AddInParameter(cmd, "@chvField5", DbType.String, newInfo.Field5);
                    DbInstance.AddInParameter(cmd, "@chvField6", DbType.String, newInfo.Field6);
                    DbInstance.AddInParameter(cmd, "@chvField7", DbType.String, newInfo.Field7);
                    DbInstance.AddInParameter(cmd, "@chvField8", DbType.String, newInfo.Field8);
                    DbInstance.AddInParameter(cmd, "@chvField9", DbType.String, newInfo.Field9);
                    DbInstance.AddInParameter(cmd, "@chvField10", DbType.String, newInfo.Field10);
                    DbInstance.AddInParameter(cmd, "@chvField11", DbType.String, newInfo.Field11);
                    DbInstance.AddInParameter(cmd, "@chvField12", DbType.String, newInfo.Field12);
                    DbInstance.AddInParameter(cmd, "@chvField13", DbType.String, newInfo.Field13);
                    DbInstance.AddInParameter(cmd, "@chvField14", DbType.String, newInfo.Field14);
                    DbInstance.AddInParameter(cmd, "@chvField15", DbType.String, newInfo.Field15);
                    DbInstance.AddInParameter(cmd, "@chvField16", DbType.String, newInfo.Field16);
                    DbInstance.AddInParameter(cmd, "@chvField17", DbType.String, newInfo.Field17);
                    DbInstance.AddInParameter(cmd, "@chvField18", DbType.String, newInfo.Field18);
                    DbInstance.AddInParameter(cmd, "@chvField19", DbType.String, newInfo.Field19);
                    DbInstance.AddInParameter(cmd, "@chvField20", DbType.String, newInfo.Field20);
                    DbInstance.AddInParameter(cmd, "@chvField21", DbType.String, newInfo.Field21);
                    DbInstance.AddInParameter(cmd, "@chvField22", DbType.String, newInfo.Field22);
                    DbInstance.AddInParameter(cmd, "@chvField23", DbType.String, newInfo.Field23);
                    DbInstance.AddInParameter(cmd, "@chvField24", DbType.String, newInfo.Field24);
                    DbInstance.AddInParameter(cmd, "@chvField25", DbType.String, newInfo.Field25);
                    DbInstance.AddInParameter(cmd, "@chvField26", DbType.String, newInfo.Field26);
                    DbInstance.AddInParameter(cmd, "@chvField27", DbType.String, newInfo.Field27);
                    DbInstance.AddInParameter(cmd, "@chvField28", DbType.String, newInfo.Field28);
                    DbInstance.AddInParameter(cmd, "@chvField29", DbType.String, newInfo.Field29);
                    DbInstance.AddInParameter(cmd, "@chvField30", DbType.String, newInfo.Field30);
                    DbInstance.AddInParameter(cmd, "@chvField31", DbType.String, newInfo.Field31);
                    DbInstance.AddInParameter(cmd, "@chvField32", DbType.String, newInfo.Field32);
                    DbInstance.AddInParameter(cmd, "@chvField33", DbType.String, newInfo.Field33);
                    DbInstance.AddInParameter(cmd, "@chvField34", DbType.String, newInfo.Field34);
                    DbInstance.AddInParameter(cmd, "@chvField35", DbType.String, newInfo.Field35);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, newInfo.Department);
                    DbInstance.AddInParameter(cmd, "@intDepartmentRange", DbType.Int32, newInfo.DepartmentRange);

                    DbInstance.AddInParameter(cmd, "@chvDepartment1", DbType.String, newInfo.Department1);
                    DbInstance.AddInParameter(cmd, "@intDepartment1Range", DbType.Int32, newInfo.Department1Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment2", DbType.String, newInfo.Department2);
                    DbInstance.AddInParameter(cmd, "@intDepartment2Range", DbType.Int32, newInfo.Department2Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment3", DbType.String, newInfo.Department3);
                    DbInstance.AddInParameter(cmd, "@intDepartment3Range", DbType.Int32, newInfo.Department3Range);

                    DbInstance.AddInParameter(cmd, "@chvDepartment4", DbType.String, newInfo.Department4);
                    DbInstance.AddInParameter(cmd, "@intDepartment4Range", DbType.Int32, newInfo.Department4Range);

                    // The modifier is taken from the current user's Name; no property of newInfo
                    // is read for it, whatever the summary's parameter note suggests.
                    DbInstance.AddInParameter(cmd, "@chvModifyer", DbType.String, base.CurrentUserInfo.Name);

                    //形式1查重用
                    DbInstance.AddInParameter(cmd, "@Classification4Name_DESCRIPTION", DbType.String, newInfo.Classification4Name_DESCRIPTION);

                    // As on the create path, the RETURN status is registered before execution and
                    // read after it; the converted integer is returned as is and this method
                    // attaches no meaning to it.
                    DbInstance.AddParameter(cmd, "@Error", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(cmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 失效或者有价值
        /// </summary>
        public void UPdateInterunitStyle(string newStyle, List<string> interunitTypeIDLst)
        {
            // Changes the Style of a set of units in one call by listing their TypeIDs as XML. For
            // the ids A1 and B2 the payload is <Root><Interunit TypeID="A1"/><Interunit
            // TypeID="B2"/></Root>; an empty list sends <Root></Root>, and a null list throws in
            // the foreach and comes back as a ProgramException.
            try
            {
                var xmlSb = new StringBuilder(512);
                xmlSb.Append("<Root>");
                foreach (var item in interunitTypeIDLst)
                {
                    xmlSb.AppendFormat("<Interunit TypeID=\"{0}\"/>", item);
                }
                xmlSb.Append("</Root>");

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_UpdateInterunitStyle"))
                {
                    // The new style travels as a separate parameter next to the XML, not as an
                    // attribute inside it.
                    DbInstance.AddInParameter(cmd, "@NewStyle", DbType.String, newStyle);
                    DbInstance.AddInParameter(cmd, "@InterunitIDXML", DbType.String, xmlSb.ToString());
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询交往单位
        /// </summary>
        /// <param name="typeId">交往单位ID</param>
        /// <returns></returns>
        public DataRow SelectInterunitInfo(string typeId)
        {
            // Reads one unit from the vwCRM_Interunit view by TypeID with a parameterised query.
            // It returns the first row, or null when nothing matches, so callers need a null check
            // before reading columns.
            try
            {
                const string sql = "SELECT * FROM dbo.vwCRM_Interunit WHERE TypeID=@TypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeId", DbType.String, typeId);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // If several rows share the TypeID, the first one returned is used; the query
                    // has no ORDER BY to fix which one that is. The returned DataRow keeps its
                    // DataTable reachable through its Table property.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到跟进记录标签查询结果
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        public DataTable SelectCoInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            // Paged search for units to link to other records, through spCRM_interunitListforQury.
            // Before the call it normalises the filter: blank keywords become an empty string, and
            // the comma-separated exclusion list is rewritten as a quoted SQL value list that the
            // procedure receives as text.
            try
            {
                #region 调整SQL所需参数
                // This assignment changes the caller's filter instance, so a null or whitespace
                // Keywords reads as an empty string after the call returns.
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                var exceludes = filter.ExceludeTypeIDs;
                if (!string.IsNullOrWhiteSpace(exceludes))
                {
                    // Each id is single-quoted after doubling any single quote inside it: "u1,u2"
                    // becomes "'u1','u2'" and "o'k" becomes "'o''k'". Pieces are not trimmed, so
                    // "u1, u2" yields "'u1',' u2'" with the leading space kept inside the quotes.
                    exceludes = string.Join(",", exceludes.Split(',').Select(typeid => string.Format("'{0}'", EscapeSqlLiteral(typeid))).ToArray());
                }
                else
                {
                    // A blank exclusion list is bound as null instead of an empty string; the
                    // local copy is changed, not the filter's property.
                    exceludes = null;
                }
                #endregion

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_interunitListforQury"))
                {
                    // Keywords pass through ReplaceSqlInjectChar; the classification values are
                    // bound as strings even where the parameter names carry an int prefix.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
                    DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
                    DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);

                    // Creation and modification date ranges are bound as DateTime lower and upper
                    // limits; the filter's values are forwarded without adjustment.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);

                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    // The current user's TypeID is sent with the search, so the procedure receives
                    // the caller's identity alongside the filter values.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@exceludes", DbType.String, exceludes);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);

                    // pageIndex and pageSize are forwarded without range checks; values such as
                    // zero or negatives reach the procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 双向绑定联系人
        /// </summary>
        /// <param name="mainObjectType">主对象类型</param>
        /// <param name="mainObjectId">主对象ID</param>
        /// <param name="maxCount">导出联系人的最大个数</param>
        public DataTable SelectCoInterunitList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount, int pageIndex = -1, int pageSize = 30)
        {
            // Lists units linked to a given main object through spCRM_CoObjectListTop: object A is
            // the caller's type and id, object B is fixed to Interunit, and maxCount is passed as
            // the record cap. pageIndex defaults to -1 and pageSize to 30; what -1 selects is
            // decided in the procedure, not here.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit));
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到查询结果
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        /// <param name="returnAll">是否全部返回</param>
        public DataTable SelectInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            // Main unit search. It first turns AdvancedConditionList into one text fragment of "
            // AND ..." clauses, then passes that fragment, with the fixed filter fields, to
            // spCRM_InterunitList as @chvCustormCondition. Every clause starts with AND and names
            // columns through the alias a, so the fragment reads as extra predicates for a query
            // in which the interunit table is aliased a.
            try
            {
                // Collects the clauses in list order; it stays empty when the list is null or no
                // item qualifies, and its ToString result is what gets bound.
                var customCondition = new StringWriter();
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // As in SelectCoInterunitList, the empty string is written back onto the
                    // caller's filter object.
                    filter.Keywords = string.Empty;
                }
                #region 添加高级查询参数
                if (filter.AdvancedConditionList != null)
                {
                    foreach (var item in filter.AdvancedConditionList)
                    {
                        // An item is used only when FieldName and Condition are both non-blank and
                        // at least one of Value or MaxValue is present; MaxValue alone is enough,
                        // so an upper-bounded between range can be expressed.
                        if (!string.IsNullOrWhiteSpace(item.FieldName) && !string.IsNullOrWhiteSpace(item.Condition))
                        {
                            if (!string.IsNullOrWhiteSpace(item.Value) || !string.IsNullOrWhiteSpace(item.MaxValue))
                            {
                                var condition = string.Empty;
                                var fieldName = string.Empty;
                                // Display field names map to columns on alias a: the
                                // classification names to a.c1TypeID–a.c8TypeID (there is no case
                                // for 5, so Classification5Name falls to the default), StyleName
                                // to a.Style, Label to a.TypeID and Department to
                                // a.DepartmentName. Any other name is wrapped by
                                // QuoteSqlIdentifier, so "Field12" becomes a.[Field12].
                                switch (item.FieldName)
                                {
                                    case "Classification1Name":
                                        fieldName = "a.c1TypeID";
                                        break;
                                    case "Classification2Name":
                                        fieldName = "a.c2TypeID";
                                        break;
                                    case "Classification3Name":
                                        fieldName = "a.c3TypeID";
                                        break;
                                    case "Classification4Name":
                                        fieldName = "a.c4TypeID";
                                        break;
                                    case "Classification6Name":
                                        fieldName = "a.c6TypeID";
                                        break;
                                    case "Classification7Name":
                                        fieldName = "a.c7TypeID";
                                        break;
                                    case "Classification8Name":
                                        fieldName = "a.c8TypeID";
                                        break;
                                    case "StyleName":
                                        fieldName = "a.Style";
                                        break;
                                    // Label maps to a.TypeID, but the in and notin branches below
                                    // replace that with a subquery on the label link table; other
                                    // operators compare TypeID directly.
                                    case "Label":
                                        fieldName = "a.TypeID";
                                        break;
                                    case "Department":
                                        fieldName = "a.DepartmentName";
                                        break;
                                    default:
                                        fieldName = string.Format("a.{0}", QuoteSqlIdentifier(item.FieldName));
                                        break;
                                }

                                // Condition names are compared after ToLower, so "IN", "In" and
                                // "in" are treated alike.
                                if (item.Condition.ToLower() == @"in")
                                {
                                    if (item.FieldName == "Label")
                                    {
                                        // For Label, units are matched by TypeID through the label
                                        // link table: Value "3,7" produces a subquery with LableID
                                        // IN('3','7') and object fixed to 'Interunit'.
                                        condition = string.Format(" AND a.TypeID IN(SELECT objectTypeID FROM dbo.CRM_ObjectLable WHERE object='Interunit' AND LableID IN({0})) ", string.Join(",", item.Value.Split(',').Select(str => "'" + EscapeSqlLiteral(str) + "'").ToList()));
                                    }
                                    else
                                    {
                                        // The number in the field name picks the form of the
                                        // clause: "Field12" gives 12, which is above 6, so the
                                        // clause becomes dbo.HasItem(a.[Field12],'v')=1 with the
                                        // whole Value unsplit; "Field3" gives 3 and falls to the
                                        // IN list. Names without a number, such as "Telephone" or
                                        // "Classification1Name", fail TryParse and also take the
                                        // IN list.
                                        var fieldSerialnum = item.FieldName.Replace("Field", "");
                                        var serialnum = 0;
                                        if (int.TryParse(fieldSerialnum, out serialnum) && serialnum > 6)
                                        {
                                            condition = string.Format(" AND dbo.HasItem({0},'{1}')=1", fieldName, EscapeSqlLiteral(item.Value));
                                        }
                                        else
                                        {
                                            // Value is split on commas and each piece quoted:
                                            // Value "a,b" on Classification1Name gives " AND
                                            // a.c1TypeID IN ('a','b')".
                                            condition = string.Format(" AND {0} IN ({1})", fieldName, string.Join(",", item.Value.Split(',').Select(str => "'" + EscapeSqlLiteral(str) + "'").ToList()));
                                        }
                                    }
                                }
                                else if (item.Condition.ToLower() == @"notin")
                                {
                                    // notin mirrors in, using NOT IN on the label subquery; unlike
                                    // in it has no dbo.HasItem branch, so numbered fields above 6
                                    // get a plain NOT IN list.
                                    if (item.FieldName == "Label")
                                    {
                                        condition = string.Format(" AND a.TypeID NOT IN(SELECT objectTypeID FROM dbo.CRM_ObjectLable WHERE object='Interunit' AND LableID IN({0})) ", string.Join(",", item.Value.Split(',').Select(str => "'" + EscapeSqlLiteral(str) + "'").ToList()));
                                    }
                                    else
                                    {
                                        condition = string.Format(" AND {0} NOT IN ({1})", fieldName, string.Join(",", item.Value.Split(',').Select(str => "'" + EscapeSqlLiteral(str) + "'").ToList()));
                                    }
                                }
                                else if (item.Condition.ToLower() == @"like")
                                {
                                    // like wraps the value in % on both sides after
                                    // ReplaceSqlInjectChar: Value "abc" on field Name gives " AND
                                    // a.[Name] LIKE '%abc%'".
                                    condition = string.Format(" AND {0} LIKE '%{1}%'", fieldName, string.Join(",", new string[] { item.Value.ReplaceSqlInjectChar() }));
                                }
                                else if (item.Condition.ToLower() == @"between")
                                {
                                    // between wraps the column in a conversion so text that does
                                    // not parse becomes NULL instead of failing the query: Number
                                    // fields use ISNUMERIC with DECIMAL, every other data type
                                    // ISDATE with DATETIME. Rows whose value converts to NULL drop
                                    // out, because a comparison with NULL is not true in SQL.
                                    var varfieldName = "";
                                    if (item.DataType == FieldAbstractDataType.Number)
                                    { varfieldName = string.Format("(CASE ISNUMERIC({0}) WHEN 1 THEN Convert(DECIMAL,{0}) ELSE NULL END )", fieldName); }
                                    else
                                    { varfieldName = string.Format("(CASE ISDATE({0}) WHEN 1 THEN Convert(DATETIME,{0}) ELSE NULL END )", fieldName); }

                                    // Both bounds give BETWEEN, Value alone gives >=, MaxValue
                                    // alone gives <=. With Value "10" and no MaxValue on number
                                    // field Dbl1 the clause is " AND (CASE ISNUMERIC(a.[Dbl1])
                                    // WHEN 1 THEN Convert(DECIMAL,a.[Dbl1]) ELSE NULL END ) >=
                                    // '10'".
                                    if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        condition = string.Format(" AND {0} BETWEEN '{1}' AND '{2}'", varfieldName, EscapeSqlLiteral(item.Value), EscapeSqlLiteral(item.MaxValue));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        condition = string.Format(" AND {0} >= '{1}'", varfieldName, EscapeSqlLiteral(item.Value));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        condition = string.Format(" AND {0} <= '{1}'", varfieldName, EscapeSqlLiteral(item.MaxValue));
                                    }
                                }
                                else
                                {
                                    // Any other condition is trimmed and accepted only if it is
                                    // one of the seven listed comparison operators: ">=" with
                                    // Value "5" on Dbl1 yields " AND a.[Dbl1]>='5' ". An unknown
                                    // operator leaves condition empty, so that item contributes
                                    // nothing.
                                    var comparison = item.Condition.Trim();
                                    if (new[] { "=", "<>", "!=", ">", "<", ">=", "<=" }.Contains(comparison))
                                    {
                                        condition = string.Format(" AND {0}{1}'{2}' ", fieldName, comparison, StringExt.ReplaceSqlInjectChar(item.Value));
                                    }
                                }
                                // Runs for each qualifying item; an empty condition writes no
                                // text.
                                customCondition.Write(condition);
                            }
                        }
                    }
                }
                #endregion
                // The fixed values here set this search apart from the other list calls: @intClass
                // is bound as an empty string and @intIsSigned as -1 on every call.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@chvTemplet ", DbType.String, filter.TempletId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, StringExt.ReplaceSqlInjectChar(filter.CreatorName));
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    // IsDeleted is converted to "1" for true or "0" for false and bound as a
                    // string.
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, Convert.ToInt32(filter.IsDeleted).ToString());

                    DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
                    DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
                    DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);

                    DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, customCondition.ToString());

                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Int32, filter.IsAudit);

                    // pageIndex, pageSize and returnAll are forwarded without checks; the
                    // procedure decides how returnAll overrides paging.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到合并的查询结果
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        public DataTable SelectMargeInterunitList(InterunitMergeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            // Lists units for merging through spCRM_InterunitForUnitList. Keywords are cleaned in
            // place on the filter only when non-empty, so a null stays null and the caller's
            // object is changed otherwise. The four Boolean *Equal flags are forwarded alongside
            // the usual filter fields.
            try
            {
                if (!string.IsNullOrEmpty(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitForUnitList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    // Here TempletId is bound as Int32 and IsDeleted as Boolean, whereas
                    // SelectInterunitList sends the template as a string and the deleted flag as
                    // "0" or "1".
                    DbInstance.AddInParameter(cmd, "@UsetempletID", DbType.Int32, filter.TempletId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    // KeywordsColumnName fills @intClass, which SelectInterunitList binds as an
                    // empty string.
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, filter.KeywordsColumnName);
                    DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.Boolean, filter.IsDeleted);

                    DbInstance.AddInParameter(cmd, "@chvInitTelEqual", DbType.Boolean, filter.InterunitTelEqual);
                    DbInstance.AddInParameter(cmd, "@chvLinkTelEqual", DbType.Boolean, filter.LinkManTelEqual);
                    DbInstance.AddInParameter(cmd, "@chvInitMailEqual", DbType.Boolean, filter.InterunitMailEqual);
                    DbInstance.AddInParameter(cmd, "@chvLinkMailEqual", DbType.Boolean, filter.LinkManMailEqual);

                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 操作栏快速查询
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        public DataTable SelectInterunitList(InterunitQuickQueryFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            // Quick query for the operation bar through spCRM_InterunitQuickQuery: the filter's
            // QueryType, date range, label id and audit flag are forwarded, the department is
            // fixed to empty, and the current user's TypeID is added.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitQuickQuery"))
                {
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@reporttype ", DbType.String, filter.QueryType);
                    DbInstance.AddInParameter(cmd, "@startdate", DbType.DateTime, filter.StartDate);
                    DbInstance.AddInParameter(cmd, "@enddate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@lableid", DbType.String, filter.LableId);
                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Int32, filter.IsAudit);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@intCount", DbType.String, pageSize);
                    DataTable table = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 公用查询
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        /// <param name="returnAll">是否全部返回</param>
        public DataTable SelectInterunitCommonList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            // Shared list through spCRM_InterunitListNoPage, with the audit parameter fixed to 1
            // and the deleted flag to 0. SelectDetetedInterunitList calls the same procedure with
            // -1 and 1 instead and without @IsShared, so a change to this procedure's parameters
            // affects both methods.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitListNoPage"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, filter.KeywordsColumnName);
                    DbInstance.AddInParameter(cmd, "@intIsAudit", DbType.Int32, 1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, 0);

                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
                    // IsShared is bound only by this method, not by the recycle-bin variant that
                    // shares its procedure.
                    DbInstance.AddInParameter(cmd, "@IsShared", DbType.Boolean, filter.IsShared);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 公用回收站查重
        /// </summary>
        /// <param name="filter">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="sortStr">排序</param>
        /// <param name="returnAll">是否全部返回</param>
        public DataTable SelectDetetedInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            // Recycle-bin variant of SelectInterunitCommonList: same procedure and parameters, but
            // @intIsAudit is -1, @chvDelFlag is 1 and @IsShared is not sent.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitListNoPage"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);
                    DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
                    DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
                    DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
                    DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
                    DbInstance.AddInParameter(cmd, "@intClass", DbType.String, filter.KeywordsColumnName);
                    DbInstance.AddInParameter(cmd, "@intIsAudit", DbType.Int32, -1);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
                    DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, 1);

                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询密电管理的数据
        /// </summary>
        /// <param name="option">查询选项</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="rowcount">输出总记录条数</param>
        /// <returns></returns>
        public DataTable SelectInterunitKey(InterunitKeyQueryFilter option, int pageIndex, int pageSize, out int rowcount)
        {
            // Searches through spCRM_InterunitKeyQuery, forwarding the keywords with five Boolean
            // switches (InterName, Intertel, LinkName, LinkTel, LinkMobile) and returning one page
            // plus the total count. rowcount is read after the data set is filled; a DBNull there
            // would make Convert.ToInt32 throw and surface as a ProgramException.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitKeyQuery"))
                {
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, option.Keywords);
                    DbInstance.AddInParameter(cmd, "@InterName", DbType.Boolean, option.InterName);
                    DbInstance.AddInParameter(cmd, "@Intertel", DbType.Boolean, option.Intertel);
                    DbInstance.AddInParameter(cmd, "@LinkName", DbType.Boolean, option.LinkName);
                    DbInstance.AddInParameter(cmd, "@LinkTel", DbType.Boolean, option.LinkTel);
                    DbInstance.AddInParameter(cmd, "@LinkMobile", DbType.Boolean, option.LinkMobile);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    rowcount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 按关键词查询单位
        /// </summary>
        /// <param name="name">关键词</param>
        /// <returns></returns>
        public DataTable SelectNameMatchInterunits(string name)
        {
            // Name lookup through spCRM_InterunitQueryForAjax: the current user's TypeID and the
            // typed text, after ReplaceSqlInjectChar called as an extension method, are the only
            // inputs.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitQueryForAjax"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@value", DbType.String, name.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取配置列表
        /// </summary>
        /// <param name="colName">三种互作对象类型</param>
        /// <returns></returns>
        public DataTable SelectDetailSetting(string styleTypeId, string colName, bool checkeRight)
        {
            // Reads the view configuration for a style via spCRM_GetInterunitListViewConfig.
            // checkeRight becomes @Flag 1 or 0 through Convert.ToInt32(bool), and colName is
            // passed as @Object.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetInterunitListViewConfig"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@StyleTypeID", DbType.String, styleTypeId);
                    DbInstance.AddInParameter(cmd, "@Object", DbType.String, colName);
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, Convert.ToInt32(checkeRight));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取配置
        /// </summary>
        /// <returns></returns>
        public int SelectListSetting(string styleTypeId)
        {
            // Returns the @ListFlag output of spCRM_GetInterunitListStatus for a style as an int;
            // any result rows the procedure produces are not read.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetInterunitListStatus"))
                {
                    DbInstance.AddInParameter(cmd, "@StyleTypeID", DbType.String, styleTypeId);
                    DbInstance.AddOutParameter(cmd, "@ListFlag", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ListFlag"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新用户自定义列表配置
        /// </summary>
        public void UpdateDetailSetting(string styleTypeId, InterunitDetailObjectType[] leftObjects, InterunitDetailObjectType[] rightObjects, InterunitListCoObjectType listObjectFlag)
        {
            // Replaces the stored list configuration for a style in one inline SQL batch: two
            // DELETEs clear its InterListViewConfig and InterListColConfig rows, then one INSERT
            // is appended per left object (ShowTitle Col1), per right object (Col2) and, unless
            // the flag is None, one InterListColConfig row. The style id is stored in the
            // EmployeeTypeID column.
            try
            {
                var sql = new StringBuilder();
                sql.Append(@"
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListViewConfig';
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListColConfig';
                    ");

                // A null array is skipped, so passing null clears that side's rows without writing
                // new ones.
                if (leftObjects != null)
                {
                    foreach (var item in leftObjects)
                    {
                        // Each enum value is formatted twice: {0} prints its member name into Name
                        // and {1} its numeric value into Value. A member named Contact with value
                        // 5 would give Name 'Contact' and Value '5'; SortOrder is written as 0 in
                        // every inserted row.
                        sql.AppendFormat(@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder
                                            )
                                    VALUES  ( 'InterListViewConfig' , -- CoObject - varchar(20)
                                                @Style , -- EmployeeTypeID - varchar(30)
                                                '{0}' , -- Name - varchar(50)
                                                'Col1' , -- ShowTitle - varchar(200)
                                                '{1}' , -- Value - varchar(200)
                                                0  -- SortOrder - int
                                            );", item, Convert.ToInt32(item));
                    }
                }

                if (rightObjects != null)
                {
                    foreach (var item in rightObjects)
                    {
                        sql.AppendFormat(@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder
                                            )
                                    VALUES  ( 'InterListViewConfig' , -- CoObject - varchar(20)
                                                @Style , -- EmployeeTypeID - varchar(30)
                                                '{0}' , -- Name - varchar(50)
                                                'Col2' , -- ShowTitle - varchar(200)
                                                '{1}' , -- Value - varchar(200)
                                                0  -- SortOrder - int
                                            );", item, Convert.ToInt32(item));
                    }
                }


                // With None, the earlier DELETE leaves the style with no InterListColConfig row at
                // all.
                if (listObjectFlag != InterunitListCoObjectType.None)
                {
                    // Name and ShowTitle are written empty here; only the numeric value of the
                    // flag is stored, in Value.
                    sql.AppendFormat(@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder
                                            )
                                    VALUES  ( 'InterListColConfig' , -- CoObject - varchar(20)
                                                @Style , -- EmployeeTypeID - varchar(30)
                                                '' , -- Name - varchar(50)
                                                '' , -- ShowTitle - varchar(200)
                                                '{0}' , -- Value - varchar(200)
                                                0  -- SortOrder - int
                                            );", Convert.ToInt32(listObjectFlag));
                }

                // The batch runs as one command; @Style is the only bound parameter and is shared
                // by every statement, while the enum texts are formatted directly into the SQL.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, styleTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取交往单位状态列表
        /// </summary>
        /// <param name="interunits">交往单位ID列表</param>
        /// <param name="style">交往单位类型</param>
        /// <returns></returns>
        public DataTable SlectInterunitStates(string[] interunits, string style)
        {
            // Joins the ids with commas into one string, so ["a1","b2"] becomes "a1,b2", and sends
            // it with the style id to spCRM_GetInterunitStatus. An empty array sends an empty
            // string; a null array makes string.Join throw, which ends as a ProgramException.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetInterunitStatus"))
                {
                    DbInstance.AddInParameter(cmd, "@interunits", DbType.String, string.Join(",", interunits));
                    DbInstance.AddInParameter(cmd, "@StyleTypeID", DbType.String, style);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 交往单位更新
        /// </summary>
        /// <param name="interunitTypeId">交往单位ID</param>
        public void InterunitChange(string interunitTypeId)
        {
            // Records that a unit was modified in CRM_ModifyInterUnit: the batch sets ModifyDate
            // to the server's current time if a row for the unit exists, and otherwise inserts a
            // new row with that time.
            try
            {
                const string sql = @"IF EXISTS(select ID from CRM_ModifyInterUnit WHERE InterUnitTypeID=@InterunitTypeID) 
                                    BEGIN 
                                        UPDATE CRM_ModifyInterUnit SET ModifyDate=getdate()  WHERE InterUnitTypeID=@InterunitTypeID
                                    END 
                                ELSE 
                                    BEGIN 
                                        INSERT INTO CRM_ModifyInterUnit(InterUnitTypeID,ModifyDate)VALUES(@InterunitTypeID,GETDATE()) 
                                    END ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The id runs through ReplaceSqlInjectChar before binding, so a TypeID that
                    // this function alters is looked up and stored in its altered form.
                    DbInstance.AddInParameter(cmd, "@InterunitTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeId));
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询单位最近交往记录
        /// </summary>
        /// <param name="typeId">交往单位ID</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页大小</param>
        /// <returns></returns>
        public DataTable SelectNewChangeList(string typeId, int pageIndex = 1, int pageSize = 30)
        {
            // Lists recent records for a unit through spCRM_InterunitCoDataList, paged with
            // defaults of page 1 and 30 rows; the current user's TypeID is sent as
            // @EmployeeTypeID.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitCoDataList"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@interunitTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(cmd, "@PageNo", DbType.Int32, pageIndex);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取交往单位状态数据
        /// </summary>
        /// <param name="typeId">交往单位ID</param>
        /// <param name="objectType">交往单位类型</param>
        /// <returns></returns>
        public string SelectInterunitSingleStatus(string typeId, InterunitDetailObjectType objectType)
        {
            // Reads one status string for a unit and detail object type from the @result output of
            // spCRM_GetInterunitSingleStatus. The enum value itself is handed to a string-typed
            // parameter. If the procedure leaves @result unset, DBNull.ToString() yields an empty
            // string rather than null.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetInterunitSingleStatus"))
                {
                    DbInstance.AddInParameter(cmd, "@interunittypeid", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@flag", DbType.String, objectType);
                    DbInstance.AddOutParameter(cmd, "@result", DbType.String, 100);
                    DbInstance.ExecuteNonQuery(cmd);

                    return DbInstance.GetParameterValue(cmd, "@result").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectLinkManCustomerFieldList()
        {
            // Returns the configuration rows for ten fixed LinkMan tag names from
            // CRM_ConstDefineCusSetting, ordered by SortOrder; tags outside the list are not
            // returned.
            try
            {
                const string sql = @"
                                SELECT  CoTableField ,
                                        IsSecrecy ,
                                        TagObjectName,
                                        TagObjectValue
                                FROM    [CRM_ConstDefineCusSetting]
                                WHERE   [CoObject] = 'LinkMan'
                                        AND TagObjectName IN ( 'TAG_LINKMAN_NAME', 'TAG_LINKMAN_SEX',
                                                               'TAG_LINKMAN_JOB', 'TAG_LINKMAN_MOBILEPHONE',
                                                               'TAG_LINKMAN_QQ', 'TAG_LINKMAN_OFFICEEMAIL',
                                                               'TAG_LINKMAN_PERSONEMAIL',
                                                               'TAG_LINKMAN_CLASSIFICATION1',
                                                               'TAG_LINKMAN_OFFICEPHONE', 'TAG_LINKMAN_CALL' )
                                ORDER BY SortOrder ASC ;
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 关键词
        /// </summary>
        /// <returns></returns>
        public DataTable SelectKeyWordsColumnList(int templateId = 1)
        {
            // Lists Interunit fields of a template that are shown on add or in the list, excluding
            // ShowType 12 and 21 and the named style, classification, InterunitExpField and date
            // tags, ordered by SortOrder. templateId defaults to 1 and is the only bound
            // parameter.
            try
            {
                const string sql = @"SELECT * FROM CRM_ConstDefineCusSetting 
                                WHERE CoTempletID = @TemplateId 
                                and CoObject='Interunit' 
                                and ([IsShowinadd] = 1 or isshow=1) 
                                and ShowType not In(12,21)
                                and TagObjectName NOT IN(   'TAG_INTERUNIT_STYLE','TAG_INTERUNIT_CLASSIFICATION1',
                                                            'TAG_INTERUNIT_CLASSIFICATION2','TAG_INTERUNIT_CLASSIFICATION3',
                                                            'TAG_INTERUNIT_CLASSIFICATION4','InterunitExpField1',
                                                            'InterunitExpField2','InterunitExpField3','TAG_INTERUNIT_CREATEDATE','TAG_INTERUNIT_MODIFYDATE')
                                order by SortOrder ASC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, templateId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 进阶条件字段
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList(int template)
        {
            // Runs two SELECTs in one batch, so the DataSet holds two tables in a fixed order:
            // Tables[0] has system fields (isSysData = 1, without the style tag) and Tables[1]
            // custom fields (isSysData = 0), both limited to fields shown on add for the template.
            // Callers that index the tables by position depend on this order.
            try
            {
                #region SQL语句
                const string sql = @"SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData,
                                      ShowType
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'interunit' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1
                                AND CoTempletID=@CoTempletID 
                                AND TagObjectName<>'TAG_INTERUNIT_STYLE'
                                order BY  SortOrder ASC;

                                SELECT TagObjectName,
                                       TagObjectValue,
                                       CoTableField,
                                       isSysData,
                                       ShowType
                                FROM    dbo.CRM_ConstDefineCusSetting 

                                WHERE   CoObject = 'interunit'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                        AND CoTempletID=@CoTempletID
                                ORDER BY SortOrder ASC";
                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CoTempletID", DbType.Int32, template);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 恢复单位
        /// </summary>
        /// <param name="typeId">单位ID</param>
        public void RestoreInterunit(string typeId)
        {
            // Clears IsDeleted on one unit; an unknown TypeID updates no rows and raises no error.
            try
            {
                const string sql = @"UPDATE dbo.CRM_Interunit SET IsDeleted=0
                                WHERE TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 允许单位
        /// </summary>
        /// <param name="typeIds">单位ID列表</param>
        public void AuditInterunit(List<string> typeIds)
        {
            // Sets IsAudit and IsSigned to 1 for a list of units, with one bound parameter per id.
            // Three ids produce "IN(@TypeID0,@TypeID1,@TypeID2)" and the loop binds typeIds[i] to
            // @TypeIDi. An empty list produces "IN()", which SQL Server rejects as a syntax error,
            // so it comes back as a ProgramException.
            try
            {
                var parameterNames = typeIds.Select((str, index) => "@TypeID" + index).ToList();
                var sql = string.Format(@"UPDATE dbo.CRM_Interunit SET IsAudit=1,IsSigned=1
                                WHERE TypeID IN({0})", string.Join(",", parameterNames));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Names and values are paired by the same index i, which is how each
                    // placeholder receives the id at the same position in the list.
                    for (int i = 0; i < parameterNames.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, parameterNames[i], DbType.String, typeIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取消允许
        /// </summary>
        /// <param name="typeIds">单位ID列表</param>
        public void CancelAuditInterunit(List<string> typeIds)
        {
            // Same construction as AuditInterunit, but resets IsAudit and IsSigned to 0; the same
            // empty-list behaviour applies.
            try
            {
                var parameterNames = typeIds.Select((str, index) => "@TypeID" + index).ToList();
                var sql = string.Format(@"UPDATE dbo.CRM_Interunit SET IsAudit=0,IsSigned=0
                                WHERE TypeID IN({0})", string.Join(",", parameterNames));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < parameterNames.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, parameterNames[i], DbType.String, typeIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 电话转换UK进库表
        /// </summary>
        public void InsertInterunitPhoneNo(string strPhone, string interunitTypeId, string linkManTypeId, int flag)
        {
            // Passes a phone number with the owning unit and link-man ids to spCRM_InterunitTel;
            // flag is forwarded as an Int32 and the three strings go through ReplaceSqlInjectChar
            // first.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitTel"))
                {
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(cmd, "@interunitTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeId));
                    DbInstance.AddInParameter(cmd, "@LinkmanTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(linkManTypeId));
                    DbInstance.AddInParameter(cmd, "@TelNum", DbType.String, StringExt.ReplaceSqlInjectChar(strPhone));
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 交往单位合并
        /// </summary>
        /// <param name="settingXML">合并的设置XML</param>
        public void MargeInterunit(string settingXML, out string DeletedInterunitTypeID, out string UpdatedInterunitTypeID)
        {
            // Performs the merge described by settingXML through spCRM_InterunitMerge with @IsView
            // false, returning the procedure's two output ids through the out parameters.
            // ViewMargeInterunit calls the same procedure with @IsView true, so the two methods
            // need identical parameter lists. A DBNull output turns into an empty string through
            // ToString.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitMerge"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@SettingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(cmd, "@IsView", DbType.Boolean, false);
                    DbInstance.AddOutParameter(cmd, "@DeletedInterunitTypeID", DbType.String, 100);
                    DbInstance.AddOutParameter(cmd, "@UpdatedInterunitTypeID", DbType.String, 100);

                    DbInstance.ExecuteNonQuery(cmd);
                    DeletedInterunitTypeID = DbInstance.GetParameterValue(cmd, "@DeletedInterunitTypeID").ToString();
                    UpdatedInterunitTypeID = DbInstance.GetParameterValue(cmd, "@UpdatedInterunitTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 预览单位合并
        /// </summary>
        /// <param name="settingXML">合并的设置XML</param>
        public DataSet ViewMargeInterunit(string settingXML)
        {
            // Preview path of the merge: same procedure and parameters with @IsView true,
            // returning every result table as a DataSet. The two output parameters are declared to
            // match MargeInterunit's parameter set, but their values are not read here.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitMerge"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@SettingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(cmd, "@IsView", DbType.Boolean, true);
                    DbInstance.AddOutParameter(cmd, "@DeletedInterunitTypeID", DbType.String, 100);
                    DbInstance.AddOutParameter(cmd, "@UpdatedInterunitTypeID", DbType.String, 100);

                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置联系人是否离职
        /// </summary>
        /// <param name="isDimission">true离职，false未离职</param>
        /// <param name="typeid">联系人ID字符串</param>
        public void SetLinkManDimissionState(string typeid, bool isDimission)
        {
            // Sets Inactive on one CRM_LinkMan row (a link-man record, not a unit) from the
            // Boolean argument, bound through an Int32 parameter.
            try
            {
                const string sql = @"UPDATE dbo.CRM_LinkMan SET Inactive=@Inactive
                            WHERE TypeID=@TypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Inactive", DbType.Int32, isDimission);
                    DbInstance.AddInParameter(cmd, "@TypeId", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 共享交往单位
        /// </summary>
        /// <param name="shareInfo">共享信息</param>
        public void ShareInterunit(InterunitShareInfo shareInfo)
        {
            // Shares units with people, groups and departments for chosen modules. Five
            // comma-separated strings from shareInfo become XML elements, the end date is
            // adjusted, and one call to spCRM_InterunitShare records the share with the current
            // user's TypeID as creator.
            try
            {
                //拼XML
                var xmlBuilder = new StringBuilder();
                xmlBuilder.Append("<Root>");

                // Empty entries are dropped and each id passes through SecurityElement.Escape,
                // which replaces <, >, &, " and ' with entities: "u1,,u2" yields <Interunit
                // TypeID="u1" /><Interunit TypeID="u2" />. A null string in any of the five
                // properties throws at Split and surfaces as a ProgramException, so unused lists
                // have to be empty strings.
                xmlBuilder.Append(
                    string.Join("", shareInfo.InterunitTypeID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(typeid =>
                        {
                            return string.Format("<Interunit TypeID=\"{0}\" />", System.Security.SecurityElement.Escape(typeid));
                        }).ToArray()));
                // Recipients are told apart by the Type attribute: person, group or dep, appended
                // in that order after the Interunit elements and before the module names.
                xmlBuilder.Append(
                    string.Join("", shareInfo.PersonalTypeID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(typeid =>
                        {
                            return string.Format("<ShareObject TypeID=\"{0}\" Type=\"person\"/>", System.Security.SecurityElement.Escape(typeid));
                        }).ToArray()));
                xmlBuilder.Append(
                    string.Join("", shareInfo.GroupTypeID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(typeid =>
                        {
                            return string.Format("<ShareObject TypeID=\"{0}\" Type=\"group\"/>", System.Security.SecurityElement.Escape(typeid));
                        }).ToArray()));
                xmlBuilder.Append(
                    string.Join("", shareInfo.DepartmentTypeID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(typeid =>
                        {
                            return string.Format("<ShareObject TypeID=\"{0}\" Type=\"dep\"/>", System.Security.SecurityElement.Escape(typeid));
                        }).ToArray()));
                // Module names go into a Name attribute rather than TypeID, but are split and
                // escaped the same way.
                xmlBuilder.Append(
                    string.Join("", shareInfo.CoObject.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(typeid =>
                        {
                            return string.Format("<CoObject Name=\"{0}\"/>", System.Security.SecurityElement.Escape(typeid));
                        }).ToArray()));

                xmlBuilder.Append("</Root>");


                // When an end date is set it is replaced by ToLateNight's result and written back
                // onto shareInfo, so the caller's object changes; a null end date is bound as
                // null.
                if (shareInfo.ShareEndDate.HasValue)
                {
                    shareInfo.ShareEndDate = shareInfo.ShareEndDate.Value.ToLateNight();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitShare"))
                {
                    DbInstance.AddInParameter(cmd, "@ShareXML", DbType.String, xmlBuilder.ToString());
                    DbInstance.AddInParameter(cmd, "@ShareStartDate", DbType.DateTime, shareInfo.ShareStartDate);
                    DbInstance.AddInParameter(cmd, "@ShareEndDate", DbType.DateTime, shareInfo.ShareEndDate);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除交往单位共享信息
        /// </summary>
        /// <param name="interunitIds">单位ID，逗号分隔</param>
        public void DeleteShareInterunit(string interunitIds)
        {
            // Removes share records for the given units through spCRM_ShareObjectDel; the object
            // kind is fixed to "interunit" and the comma-separated ids are passed as one unsplit
            // string.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ShareObjectDel"))
                {
                    DbInstance.AddInParameter(cmd, "@shareobject", DbType.String, "interunit");
                    DbInstance.AddInParameter(cmd, "@shareobjectTypeId", DbType.String, interunitIds);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取交往单位共享的人员列表
        /// </summary>
        /// <param name="interunitTypeID">交往单位ID</param>
        /// <returns></returns>
        public DataTable SelectSharePersonal(string interunitTypeID)
        {
            // Returns the distinct employees a unit is shared with, joining the share header to
            // its detail rows with destination 'person' and then CRM_employee on the destination
            // id.
            try
            {
                const string sql = @"SELECT 
                                    DISTINCT c.TypeId,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b ON a.id=b.shareId 
                                    JOIN crm_employee c on b.shareDestObjectTypeId=c.typeId
                                WHERE a.shareObject='interunit'  and b.shareDestObject='person' AND a.shareObjectTypeId=@ShareObjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取交往单位共享的用户组列表
        /// </summary>
        /// <param name="interunitTypeID">交往单位ID</param>
        /// <returns></returns>
        public DataTable SelectShareUserGroup(string interunitTypeID)
        {
            // Same join shape for destination 'group', resolved against CRM_limitTempletNew by Id,
            // so the key column returned here is id rather than TypeId.
            try
            {
                const string sql = @"SELECT 
                                    DISTINCT c.id,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b on a.id=b.shareId
                                    JOIN CRM_limitTempletNew c on b.shareDestObjectTypeId=c.Id
                                WHERE a.shareObject='interunit'  AND b.shareDestObject='group' AND a.shareObjectTypeId = @ShareObjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取交往单位共享的部门列表
        /// </summary>
        /// <param name="interunitTypeID">交往单位ID</param>
        /// <returns></returns>
        public DataTable SelectShareDepartment(string interunitTypeID)
        {
            // Same join shape for destination 'dep', resolved against CRM_department by TypeId.
            try
            {
                const string sql = @"SELECT 
                                   DISTINCT c.TypeId,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b on a.id=b.shareId
                                    JOIN CRM_department c on b.shareDestObjectTypeId=c.typeId 
                                WHERE a.shareObject='interunit'  AND b.shareDestObject='dep' AND a.shareObjectTypeId=@ShareObjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取共享模块信息
        /// </summary>
        /// <param name="interunitTypeID">交往单位ID</param>
        /// <returns></returns>
        public DataTable SelectShareCoObject(string interunitTypeID)
        {
            // Returns the module names attached to a unit's shares from CRM_ShareObjectRelation;
            // there is no DISTINCT, so a module recorded under several share headers of the unit
            // appears more than once.
            try
            {
                const string sql = @"SELECT 
                                    b.ShareCoOjbect 
                                FROM CRM_ShareObject a JOIN CRM_ShareObjectRelation b ON a.id=b.shareId
                                    WHERE a.shareObject='interunit' AND a.shareObjectTypeId = @ShareObjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到交往单位共享信息
        /// </summary>
        /// <param name="interunitTypeID">交往单位ID</param>
        public IDataReader SelectShareInterunitInfo(string interunitTypeID)
        {
            // Returns an open IDataReader over the unit's share headers joined to CRM_Interunit,
            // with the unit's name also exposed under the alias InterunitName. The reader is
            // handed to the caller, who has to read and close it.
            try
            {
                const string sql = @"SELECT *,b.Name As InterunitName FROM CRM_ShareObject as a
                                INNER JOIN dbo.CRM_Interunit AS b ON a.shareobjectTypeId=b.TypeID
                WHERE a.shareObject='interunit' and a.ShareObjectTypeId = @ShareObjectTypeId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 验证新建交往单位信息（名称、类型、必填项等）
        /// </summary>
        /// <returns></returns>
        public DataTable SelectInterunitValidateInfo(InterunitInfo interunit)
        {
            // Sends the values spCRM_InterunitInfoValidate receives (template, TypeID, name,
            // Field1 to Field6, email, fax, telephone and two mobile numbers) and returns its
            // first result table for the caller to inspect.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitInfoValidate"))
                {
                    DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, interunit.UsetempletID);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, interunit.TypeID);
                    DbInstance.AddInParameter(cmd, "@InterunitName", DbType.String, interunit.Name);
                    DbInstance.AddInParameter(cmd, "@Field1", DbType.String, interunit.Field1);
                    DbInstance.AddInParameter(cmd, "@Field2", DbType.String, interunit.Field2);
                    DbInstance.AddInParameter(cmd, "@Field3", DbType.String, interunit.Field3);
                    DbInstance.AddInParameter(cmd, "@Field4", DbType.String, interunit.Field4);
                    DbInstance.AddInParameter(cmd, "@Field5", DbType.String, interunit.Field5);
                    DbInstance.AddInParameter(cmd, "@Field6", DbType.String, interunit.Field6);
                    DbInstance.AddInParameter(cmd, "@Email", DbType.String, interunit.Email);
                    DbInstance.AddInParameter(cmd, "@Fax", DbType.String, interunit.Fax);
                    DbInstance.AddInParameter(cmd, "@Telephone", DbType.String, interunit.Telephone);
                    DbInstance.AddInParameter(cmd, "@MobilePhone", DbType.String, interunit.MobilePhone);
                    DbInstance.AddInParameter(cmd, "@MobilePhone2", DbType.String, interunit.MobilePhone2);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获得交往单位使用的模板ID
        /// </summary>
        /// <param name="interunitStyle">交往单位Style ID</param>
        /// <returns></returns>
        public int? SelectUseTemplate(string interunitStyle)
        {
            // Returns the template id used by a style, or null when the style has no row or its
            // UsetempletID is DBNull; only the first row is read.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT UsetempletID FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, interunitStyle);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    if (dt.Rows.Count > 0
                        && dt.Rows[0]["UsetempletID"] != DBNull.Value)
                    {
                        return Convert.ToInt32(dt.Rows[0]["UsetempletID"]);
                    }

                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除交往单位
        /// </summary>
        /// <param name="delFlag">删除类型</param>
        /// <param name="typeids">交往单位ID列表</param>
        public void Delete(InterunitDelFlagType delFlag, List<string> typeids)
        {
            // Runs spCRM_InterunitDelAction with positional values: the ids joined by commas
            // first, then the enum member name of delFlag, so ClerRecover is sent as
            // "ClerRecover". These two values have to stay in the order of the procedure's
            // parameters.
            try
            {
                DbInstance.ExecuteNonQuery("spCRM_InterunitDelAction", string.Join(",", typeids), delFlag.ToString());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 清空回收站的交往单位
        /// </summary>
        public void ClearRecover(out List<string> TypeID)
        {
            // Empties the recycle bin: it collects the TypeIDs of units with IsDeleted = 1 into
            // the out list, then deletes them through Delete with ClerRecover. The list is created
            // first and handed back to the caller as the set of ids that were removed; when it is
            // empty, Delete is not called.
            try
            {
                TypeID = new List<string>();
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT TypeID FROM dbo.CRM_Interunit WHERE IsDeleted=1"))
                {
                    // The reader is consumed and closed before Delete runs, so the select has
                    // finished before the delete command starts.
                    var reader = DbInstance.ExecuteReader(cmd);
                    while (reader.Read())
                    {
                        TypeID.Add(reader["TypeID"].ToString());
                    }
                    reader.Close();
                    reader.Dispose();
                }

                if (TypeID.Count > 0)
                {
                    Delete(InterunitDelFlagType.ClerRecover, TypeID);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 判断交往单位是否需要审核后才能跟进
        /// </summary>
        public bool hasAudit(string Style)
        {
            // Looks up isAudit for a style and returns true only when it converts to 1. With no
            // matching row ExecuteScalar returns null, Convert.ToInt32(null) gives 0 and the
            // result is false; a DBNull value would throw and come back as a ProgramException.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT isAudit FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, Style);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd)) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据电话号码查找交往单位
        /// </summary>
        /// <param name="phoneNumber">电话号码</param>
        /// <returns>交往单位TypeId</returns>
        public string SelectInetunitForIncomingCall(string phoneNumber)
        {
            // Finds the unit owning a phone number through spCRM_listInetunitForIncomingCall and
            // returns the szTypeID output, declared with a size of 10. Parameter names here have
            // no @ prefix. An unset output comes back as an empty string through
            // DBNull.ToString().
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_listInetunitForIncomingCall"))
                {
                    DbInstance.AddInParameter(cmd, "TelphoneNumber", DbType.String, phoneNumber);
                    DbInstance.AddInParameter(cmd, "szEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddOutParameter(cmd, "szTypeID", DbType.String, 10);
                    DbInstance.ExecuteNonQuery(cmd);
                    return DbInstance.GetParameterValue(cmd, "szTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据交往单位typeids列表，查询姓名列表
        /// </summary>
        /// <param name="typeIds">交往单位typeids列表</param>
        public DataTable SelectInterunitNamesByTypeIds(string typeIds)
        {
            // Returns the names of units listed in a comma-separated string, binding each id as
            // its own parameter. Pieces are trimmed of spaces and then of surrounding single
            // quotes: "'a1', 'b2'" becomes a1 and b2, queried as TypeID in (@TypeID0,@TypeID1).
            // There is no ORDER BY, so the names need not follow the input order; an empty input
            // becomes one empty id.
            try
            {
                var idList = typeIds.Split(',').Select(str => str.Trim().Trim('\'')).ToList();
                var parameterNames = idList.Select((str, index) => "@TypeID" + index).ToList();
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT Name FROM dbo.CRM_Interunit WHERE TypeID in (" + string.Join(",", parameterNames) + ")"))
                {
                    for (int i = 0; i < parameterNames.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, parameterNames[i], DbType.String, idList[i]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询交往单位总数
        /// </summary>
        /// <returns>总数</returns>
        public int SelectInterunitTotal()
        {
            // Counts rows in CRM_Interunit with no filter, so units marked IsDeleted are included
            // in the total.
            try
            {
                const string sql = @"select count(*) from CRM_Interunit";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 导航条快速搜索
        /// </summary>
        /// <param name="keyWords">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="totalCount">总数</param>
        /// <returns></returns>
        public DataTable SelectCustomerFastSearchResult(string keyWords, string employeeTypeID, string SearchRange, int pageIndex, out int totalCount)
        {
            // Navigation-bar search through spCRM_InterunitListForFastQuery; parameter names are
            // given without the @ prefix, and no page size is sent.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitListForFastQuery"))
                {
                    DbInstance.AddInParameter(cmd, "chvKeywords", DbType.String, keyWords);
                    DbInstance.AddInParameter(cmd, "SearchRange", DbType.String, SearchRange);
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "intPageNo", DbType.Int32, pageIndex);
                    DataTable table = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The total comes from the RecordCount column of the first returned row: an
                    // empty table gives 0, and a RecordCount that is DBNull or not numeric makes
                    // int.Parse throw, ending as a ProgramException.
                    totalCount = table.Rows.Count == 0 ? 0 : int.Parse(table.Rows[0]["RecordCount"].ToString());
                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal in the hand-built
        /// conditions: "o'k" becomes "o''k". A null input is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a column name in square brackets, doubling any closing bracket inside it:
        /// "Field12" becomes "[Field12]" and "a]b" becomes "[a]]b]". A null name throws at Replace.
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// use to check if the style is need audit data
        /// </summary>
        /// <param name="styleTypeid">Style type id</param>
        /// <returns>yes or no</returns>
        public bool NeedAudit(string styleTypeid)
        {
            // Reads IsAudit for a style through a data reader and converts it with
            // Convert.ToBoolean; no matching row gives false, and the reader is closed before the
            // result is returned. Unlike hasAudit, a numeric value other than 0 and 1 also reads
            // as true here.
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT IsAudit FROM dbo.CRM_InterunitStyle WHERE TypeID=@TypeID"))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, styleTypeid);
                    var reader = DbInstance.ExecuteReader(cmd);
                    bool rlt = reader.Read() ? Convert.ToBoolean(reader["IsAudit"]) : false;
                    reader.Close();
                    reader.Dispose();
                    return rlt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
