/*
 * Data-access methods for interunit records. Each public method wraps one database call in the
 * same try/catch shape: CrmCustomException passes through, while database and other exceptions are
 * logged with a localized prefix and rethrown as ProgramException carrying only the message. The
 * batch import and the style update build an XML string by hand and pass it to a stored procedure
 * as one string parameter. They use the two private helpers to escape attribute values and to keep
 * ']]>' from closing a CDATA section early. The edit method maps InterunitInfo properties one by
 * one onto procedure parameters and returns the procedure's return value, while the two read
 * methods return rows from a parameterized join query and a paged procedure. The methods share no
 * state beyond the inherited DbInstance and Logger, and none depends on another having been called
 * first.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Security;
using System.Text;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位数据库操作
    /// </summary>
    public partial class InterunitManageDAL : CrmDalBase
    {
        /// <summary>
        /// Prepares text for use inside &lt;![CDATA[...]]&gt;: null becomes an empty string, and
        /// each ']]&gt;' is split across two CDATA sections. For example 'a]]&gt;b' becomes
        /// 'a]]]]&gt;&lt;![CDATA[&gt;b'; inside the wrapper this reads as the sections 'a]]' and
        /// '&gt;b', and an XML parser joins them back into 'a]]&gt;b'. Other characters, including
        /// '&lt;' and '&amp;', need no escaping inside CDATA and are left as they are.
        /// </summary>
        private static string CDataText(object value)
        {
            // ToString is called on any object, so callers can pass non-string values such as a
            // contact's Sex directly.
            string text = value == null ? string.Empty : value.ToString();
            return text.Replace("]]>", "]]]]><![CDATA[>");
        }

        /// <summary>
        /// Escapes text for a double-quoted XML attribute: SecurityElement.Escape replaces &lt;,
        /// &gt;, &amp;, " and ' with entity references, so A&amp;"B" becomes
        /// A&amp;amp;&amp;quot;B&amp;quot;. Null is mapped to an empty string first, so the
        /// attribute is still written, just empty.
        /// </summary>
        private static string XmlAttributeText(object value)
        {
            return value == null ? string.Empty : SecurityElement.Escape(value.ToString());
        }
        /// <summary>
        /// 批量导入往来单位
        /// </summary>
        /// <param name="bacthInfo"></param>
        /// <param name="successAmount"></param>
        public DataTable BatchInsertInterunit(InterunitBacthInputInfo bacthInfo, out int successAmount)
        {
            // Serializes the whole batch into one XML document and submits it in a single
            // stored-procedure call. The document has the shape Root > BaseInfo, with the shared
            // settings as attributes, containing one CoObject and then one Interunit element per
            // item. Returns the first result table and reports the @SuccessAmount output through
            // successAmount. A null bacthInfo or Items throws NullReferenceException, which the
            // last catch logs and rethrows as ProgramException.
            try
            {
                //构建XML字符串
                StringBuilder interunitsXml = new StringBuilder(512);
                interunitsXml.Append("<Root>");
                // All eight BaseInfo attributes are written even when a value is null, and then
                // they are empty. The CoObject written next records ContentLen as the character
                // count of CoObjectContent before CDATA splitting, or 0 when it is null, plus
                // fixed type and check-state codes taken from the DB maps.
                interunitsXml.AppendFormat("<BaseInfo StyleTypeId=\"{0}\" DepartmentTypeId=\"{1}\" CreatorTypeID=\"{2}\" " +
                    "Classification1=\"{3}\" Classification2=\"{4}\" Classification3=\"{5}\" Classification4=\"{6}\"  TemplateId=\"{7}\">", 
                    XmlAttributeText(bacthInfo.StyleTypeId), XmlAttributeText(bacthInfo.DepartmentTypeId), XmlAttributeText(bacthInfo.CreatorTypeID),
                    XmlAttributeText(bacthInfo.Classification1), XmlAttributeText(bacthInfo.Classification2), XmlAttributeText(bacthInfo.Classification3),
                    XmlAttributeText(bacthInfo.Classification4), XmlAttributeText(bacthInfo.TemplateId));
                //<CoObject Type="" ContentLen="" CheckState="">
                interunitsXml.AppendFormat("<CoObject Type=\"{0}\" ContentLen=\"{1}\" CheckState=\"{2}\">", 
                    CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.InterunitBack),
                    (bacthInfo.CoObjectContent == null ? 0 : bacthInfo.CoObjectContent.Length),
                    CheckStateTypeDBMap.ToDBString(CheckStateType.WithoutCheck) );
                //CoObject.Subject
                interunitsXml.AppendFormat("<Subject><![CDATA[{0}]]></Subject>", CDataText(bacthInfo.CoObjectSubject));
                //CoObject.Content
                interunitsXml.AppendFormat("<Content><![CDATA[{0}]]></Content>", CDataText(bacthInfo.CoObjectContent));
                //</CoObject>
                interunitsXml.Append("</CoObject>");
                // Items are written in enumeration order, and an empty collection still gives a
                // well-formed document with only BaseInfo and CoObject. Every item gets the six
                // fixed elements, even empty ones, with its Main property stored as Field4. Each
                // contact block is emitted only when that contact object is not null, so a missing
                // contact leaves its elements out entirely.
                foreach (InterunitBacthInputItemInfo item in bacthInfo.Items)
                {
                    //添加往来单位XML节点
                    interunitsXml.Append("<Interunit>");
                    //SerialNumber
                    interunitsXml.AppendFormat("<SerialNumber><![CDATA[{0}]]></SerialNumber>", CDataText(item.SerialNumber));
                    //Name
                    interunitsXml.AppendFormat("<Name><![CDATA[{0}]]></Name>", CDataText(item.Name));
                    //Telephone
                    interunitsXml.AppendFormat("<Telephone><![CDATA[{0}]]></Telephone>", CDataText(item.Telephone));
                    //Email
                    interunitsXml.AppendFormat("<Email><![CDATA[{0}]]></Email>", CDataText(item.Email));
                    //主营业务
                    interunitsXml.AppendFormat("<Field4><![CDATA[{0}]]></Field4>", CDataText(item.Main));
                    //详细地址
                    interunitsXml.AppendFormat("<FullAddress><![CDATA[{0}]]></FullAddress>", CDataText(item.FullAddress));
                    //联系人1
                    if (item.LinkMan1 != null)
                    {
                        //Name
                        interunitsXml.AppendFormat("<LinkMan1Name><![CDATA[{0}]]></LinkMan1Name>", CDataText(item.LinkMan1.Name));
                        //Sex
                        interunitsXml.AppendFormat("<LinkMan1Sex><![CDATA[{0}]]></LinkMan1Sex>", CDataText(item.LinkMan1.Sex.ToString()));
                        //Job
                        interunitsXml.AppendFormat("<LinkMan1Job><![CDATA[{0}]]></LinkMan1Job>", CDataText(item.LinkMan1.Job));
                        //MobilePhone
                        interunitsXml.AppendFormat("<LinkMan1Mobilephone><![CDATA[{0}]]></LinkMan1Mobilephone>", CDataText(item.LinkMan1.Mobilephone));
                        //其他电话
                        interunitsXml.AppendFormat("<LinkMan1OfficePhone><![CDATA[{0}]]></LinkMan1OfficePhone>", CDataText(item.LinkMan1.OfficePhone));
                        //联系人1Email
                        interunitsXml.AppendFormat("<LinkMan1PersonEMail><![CDATA[{0}]]></LinkMan1PersonEMail>", CDataText(item.LinkMan1.PersonEMail));
                    }
                    //联系人2
                    if (item.LinkMan2 != null)
                    {
                        //Name
                        interunitsXml.AppendFormat("<LinkMan2Name><![CDATA[{0}]]></LinkMan2Name>", CDataText(item.LinkMan2.Name));
                        //Sex
                        interunitsXml.AppendFormat("<LinkMan2Sex><![CDATA[{0}]]></LinkMan2Sex>", CDataText(item.LinkMan2.Sex.ToString()));
                        //Job
                        interunitsXml.AppendFormat("<LinkMan2Job><![CDATA[{0}]]></LinkMan2Job>", CDataText(item.LinkMan2.Job));
                        //MobilePhone
                        interunitsXml.AppendFormat("<LinkMan2Mobilephone><![CDATA[{0}]]></LinkMan2Mobilephone>", CDataText(item.LinkMan2.Mobilephone));
                        //其他电话
                        interunitsXml.AppendFormat("<LinkMan2OfficePhone><![CDATA[{0}]]></LinkMan2OfficePhone>", CDataText(item.LinkMan2.OfficePhone));
                        //联系人2Email
                        interunitsXml.AppendFormat("<LinkMan2PersonEMail><![CDATA[{0}]]></LinkMan2PersonEMail>", CDataText(item.LinkMan2.PersonEMail));
                    }
                   
                    //添加往来单位XML节点结束
                    interunitsXml.Append("</Interunit>");
                }
                // BaseInfo is closed only here, after the loop, which makes CoObject and every
                // Interunit element children of BaseInfo rather than siblings under Root. Moving
                // this line would change the document structure the procedure receives.
                interunitsXml.Append("</BaseInfo>");
                interunitsXml.Append("</Root>");
               
                // The XML goes in as one DbType.String parameter next to the serial-number flag.
                // The output parameter is declared with size 4, the byte width of an Int32.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_BacthAddInterunit"))
                {
                    //IsAutoBuildSerialNumber
                    DbInstance.AddInParameter(dbCommand, "@IsAutoBuildSerialNumber", DbType.Boolean, bacthInfo.IsAutoBuildSerialNumber);
                    //InterunitXML
                    DbInstance.AddInParameter(dbCommand, "@InterunitXML", DbType.String, interunitsXml.ToString());
                    //SuccessAmount
                    DbInstance.AddOutParameter(dbCommand, "@SuccessAmount", DbType.Int32, 4);

                    // Output parameter values are available only after ExecuteDataSet has read the
                    // whole result, so the success count must be fetched after this line. Only the
                    // first table of the returned set is kept and handed to the caller unchanged.
                    var importFailList = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // (int) is an unboxing cast, so any value other than a boxed Int32 throws
                    // InvalidCastException. The generic catch then turns it into a
                    // ProgramException, and the caller never receives a count.
                    successAmount = (int)DbInstance.GetParameterValue(dbCommand, "@SuccessAmount");
                    return importFailList;
                }
            }

            catch (CrmCustomException)
            {
                // Application exceptions are rethrown unchanged with their stack trace. This catch
                // must stay ahead of the general one so they are not wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text and then replaced by a
                // ProgramException holding only the message, so callers no longer see the original
                // exception type.
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a NullReferenceException from a null argument or a
                // failed cast, is logged under the unknown-error prefix and wrapped the same way.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改往来单位信息
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="username">修改人</param>
        /// <param name="newInfo">往来单位信息</param>
        /// <returns>存储过程的返回值</returns>
        public int UpdateInterunit(string usertypeid, string username, InterunitInfo newInfo)
        {
            #region 修改往来单位信息
            // Passes every editable property of newInfo as its own stored-procedure parameter and
            // returns the procedure's integer return value. This method does not interpret that
            // number, so the caller decides what each code means. usertypeid is sent as
            // @chvEmployeeTypeID and username as @chvModifyer.
            try
            {
                using (DbCommand cmdEdit = DbInstance.GetStoredProcCommand("spCRM_InterunitEdit"))
                {
                    DbInstance.AddInParameter(cmdEdit, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmdEdit, "@chvTypeID", DbType.String, newInfo.TypeID);
                    // Only the serial number and the description go through ReplaceSqlInjectChar,
                    // and only the name through ReplaceJsonEscapeChar. Every other string is bound
                    // exactly as newInfo holds it.
                    DbInstance.AddInParameter(cmdEdit, "@chvSerialNumber", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.SerialNumber));
                    DbInstance.AddInParameter(cmdEdit, "@chvName", DbType.String, StringExt.ReplaceJsonEscapeChar(newInfo.Name));             
                    DbInstance.AddInParameter(cmdEdit, "@chvTelephone", DbType.String, newInfo.Telephone);             
                    DbInstance.AddInParameter(cmdEdit, "@chvFax", DbType.String, newInfo.Fax);             
                    DbInstance.AddInParameter(cmdEdit, "@chvEmail", DbType.String, newInfo.Email);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDescription", DbType.String, StringExt.ReplaceSqlInjectChar(newInfo.Description));             
                    DbInstance.AddInParameter(cmdEdit, "@chvStyle", DbType.String, newInfo.Style);             
                    DbInstance.AddInParameter(cmdEdit, "@c1TypeID", DbType.String, newInfo.c1TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c2TypeID", DbType.String, newInfo.c2TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c3TypeID", DbType.String, newInfo.c3TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c4TypeID", DbType.String, newInfo.c4TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c5TypeID", DbType.String, newInfo.c5TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c6TypeID", DbType.String, newInfo.c6TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c7TypeID", DbType.String, newInfo.c7TypeID);             
                    DbInstance.AddInParameter(cmdEdit, "@c8TypeID", DbType.String, newInfo.c8TypeID);             
                    // Numeric, date and coordinate properties are bound as DbType.Double, Int32,
                    // DateTime and Decimal, so their values must be convertible to those types.
                    DbInstance.AddInParameter(cmdEdit, "@numDbl1", DbType.Double, newInfo.Dbl1);             
                    DbInstance.AddInParameter(cmdEdit, "@numDbl2", DbType.Double, newInfo.Dbl2);             
                    DbInstance.AddInParameter(cmdEdit, "@numDbl3", DbType.Double, newInfo.Dbl3);             
                    DbInstance.AddInParameter(cmdEdit, "@numDbl4", DbType.Double, newInfo.Dbl4);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField1", DbType.String, newInfo.Field1);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField2", DbType.String, newInfo.Field2);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField3", DbType.String, newInfo.Field3);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField4", DbType.String, newInfo.Field4);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField5", DbType.String, newInfo.Field5);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField6", DbType.String, newInfo.Field6);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField7", DbType.String, newInfo.Field7);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField8", DbType.String, newInfo.Field8);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField9", DbType.String, newInfo.Field9);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField10", DbType.String, newInfo.Field10);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField11", DbType.String, newInfo.Field11);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField12", DbType.String, newInfo.Field12);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField13", DbType.String, newInfo.Field13);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField14", DbType.String, newInfo.Field14);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField15", DbType.String, newInfo.Field15);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField16", DbType.String, newInfo.Field16);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField17", DbType.String, newInfo.Field17);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField18", DbType.String, newInfo.Field18);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField19", DbType.String, newInfo.Field19);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField20", DbType.String, newInfo.Field20);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField21", DbType.String, newInfo.Field21);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField22", DbType.String, newInfo.Field22);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField23", DbType.String, newInfo.Field23);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField24", DbType.String, newInfo.Field24);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField25", DbType.String, newInfo.Field25);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField26", DbType.String, newInfo.Field26);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField27", DbType.String, newInfo.Field27);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField28", DbType.String, newInfo.Field28);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField29", DbType.String, newInfo.Field29);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField30", DbType.String, newInfo.Field30);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField31", DbType.String, newInfo.Field31);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField32", DbType.String, newInfo.Field32);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField33", DbType.String, newInfo.Field33);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField34", DbType.String, newInfo.Field34);             
                    DbInstance.AddInParameter(cmdEdit, "@chvField35", DbType.String, newInfo.Field35);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDepartment", DbType.String, newInfo.Department);             
                    // Each department code is followed by its own Int32 range value, five pairs in
                    // all, from Department to Department4.
                    DbInstance.AddInParameter(cmdEdit, "@intDepartmentRange", DbType.Int32, newInfo.DepartmentRange);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDepartment1", DbType.String, newInfo.Department1);             
                    DbInstance.AddInParameter(cmdEdit, "@intDepartment1Range", DbType.Int32, newInfo.Department1Range);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDepartment2", DbType.String, newInfo.Department2);             
                    DbInstance.AddInParameter(cmdEdit, "@intDepartment2Range", DbType.Int32, newInfo.Department2Range);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDepartment3", DbType.String, newInfo.Department3);             
                    DbInstance.AddInParameter(cmdEdit, "@intDepartment3Range", DbType.Int32, newInfo.Department3Range);             
                    DbInstance.AddInParameter(cmdEdit, "@chvDepartment4", DbType.String, newInfo.Department4);             
                    DbInstance.AddInParameter(cmdEdit, "@intDepartment4Range", DbType.Int32, newInfo.Department4Range);             
                    DbInstance.AddInParameter(cmdEdit, "@chvModifyer", DbType.String, username);          
                    DbInstance.AddInParameter(cmdEdit, "@Classification4Name_DESCRIPTION", DbType.String, newInfo.Classification4Name_DESCRIPTION);             
                    DbInstance.AddInParameter(cmdEdit, "@Region1", DbType.Int32, newInfo.Region1);             
                    DbInstance.AddInParameter(cmdEdit, "@Region2", DbType.Int32, newInfo.Region2);             
                    DbInstance.AddInParameter(cmdEdit, "@Region3", DbType.Int32, newInfo.Region3);             
                    DbInstance.AddInParameter(cmdEdit, "@Region4", DbType.Int32, newInfo.Region4);
                    DbInstance.AddInParameter(cmdEdit, "@InterunitMobilePhone", DbType.String, newInfo.InterunitMobilePhone);
                    DbInstance.AddInParameter(cmdEdit, "@InterunitQQNum", DbType.String, newInfo.InterunitQQNum);
                    DbInstance.AddInParameter(cmdEdit, "@InterunitSex", DbType.String, newInfo.InterunitSex);
                    DbInstance.AddInParameter(cmdEdit, "@InterunitBirthday", DbType.DateTime, newInfo.InterunitBirthday);
                    DbInstance.AddInParameter(cmdEdit, "@Holiday1", DbType.DateTime, newInfo.Holiday1);
                    DbInstance.AddInParameter(cmdEdit, "@Holiday2", DbType.DateTime, newInfo.Holiday2);
                    DbInstance.AddInParameter(cmdEdit, "@Holiday3", DbType.DateTime, newInfo.Holiday3);
                    DbInstance.AddInParameter(cmdEdit, "@Holiday4", DbType.DateTime, newInfo.Holiday4);
                    DbInstance.AddInParameter(cmdEdit, "@Holiday5", DbType.DateTime, newInfo.Holiday5);
                    DbInstance.AddInParameter(cmdEdit, "@ManagerTypeID", DbType.String, newInfo.ManagerTypeID);
                    DbInstance.AddInParameter(cmdEdit, "@UserTypeID1", DbType.String, newInfo.UserTypeID1);
                    DbInstance.AddInParameter(cmdEdit, "@UserTypeID2", DbType.String, newInfo.UserTypeID2);
                    DbInstance.AddInParameter(cmdEdit, "@Longitude", DbType.Decimal, newInfo.Longitude);
                    DbInstance.AddInParameter(cmdEdit, "@Latitude", DbType.Decimal, newInfo.Latitude);
                    // This parameter has direction ReturnValue, so it receives the procedure's
                    // RETURN status rather than an argument. Its name serves as the key used to
                    // read the value back below.
                    DbInstance.AddParameter(cmdEdit, "@Error", DbType.Int32, ParameterDirection.ReturnValue, String.Empty, DataRowVersion.Original, null);

                    // The return value can only be read once ExecuteNonQuery has completed. The
                    // affected-row count that ExecuteNonQuery returns is discarded.
                    DbInstance.ExecuteNonQuery(cmdEdit);

                    // Convert.ToInt32 turns the boxed parameter value into the method result; a
                    // null value converts to 0.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmdEdit, "@Error"));
                }
            }
            catch (CrmCustomException)
            {
                // The exception mapping is the same as in the batch import: custom exceptions pass
                // through, everything else is logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            #endregion
        }
  
        /// <summary>
        /// 修改往来单位的类别
        /// </summary>
        /// <param name="newStyle">新类型</param>
        /// <param name="userName">修改人</param>
        /// <param name="interunitTypeIDLst">要修改的往来单位ID列表</param>
        public void UPdateInterunitStyle(string newStyle, string userName, List<string> interunitTypeIDLst)
        {
            // Builds a Root document with one empty Interunit element per ID, the ID held in an
            // escaped TypeID attribute. It then applies newStyle, with userName as modifier, to
            // all of them in one procedure call. For IDs A1 and B2 the XML is <Root><Interunit
            // TypeID="A1"/><Interunit TypeID="B2"/></Root>. An empty list still sends
            // <Root></Root>, duplicate IDs are written twice, and a null list throws and surfaces
            // as ProgramException.
            try
            {
                StringBuilder updateIDXML = new StringBuilder(512);
                updateIDXML.Append("<Root>");
                foreach (var typeID in interunitTypeIDLst)
                {
                    updateIDXML.AppendFormat("<Interunit TypeID=\"{0}\"/>", XmlAttributeText(typeID));
                }
                updateIDXML.Append("</Root>");

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_UpdateInterunitStyle"))
                {
                    DbInstance.AddInParameter(dbCommand, "@NewStyle", DbType.String, newStyle);
                    DbInstance.AddInParameter(dbCommand, "@Modifyer", DbType.String, userName);
                    DbInstance.AddInParameter(dbCommand, "@InterunitIDXML", DbType.String, updateIDXML.ToString());
                    // The row count from ExecuteNonQuery is ignored and nothing is returned, so
                    // failures reach the caller only as exceptions.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据往来单位ID查询往来单位信息
        /// </summary>
        /// <param name="typeId">往来单位Id</param>
        /// <returns>返回该往来单位的信息</returns>
        public DataRow SelectInterunitInfo(string typeId)
        {
            #region 查询往来单位信息
            // Looks up one interunit by TypeID with a parameterized SQL text command. The query
            // adds region names, the template flag, department and staff names, and the manager's
            // mobile phone. Every join is a LEFT JOIN, so a record with no matching region,
            // template, Interunit2 row or manager is still returned, with NULL in those columns.
            // Returns the first matching row, or null when nothing matches.
            try
            {
                // CRM_Interunit2 and CRM_Employee are each joined on a single column. If either
                // holds several matches, the query returns several rows for one interunit. Only
                // the first is kept below, and with no ORDER BY the database decides which row
                // comes first.
                string sql = "SELECT  a.* ,"
                                        + "r1.CountryName AS Region1Name ,"
                                        + "r2.ProvinceName AS Region2Name ,"
                                        + "r3.CityName AS Region3Name ,"
                                        + "r4.RegionName AS Region4Name ,"
                                        + "t.Flag,"
                                        + "interunit2.DepartmentName,"
                                        + "interunit2.Department1Name,"
                                        + "interunit2.Department2Name,"
                                        + "interunit2.Department3Name,"
                                        + "interunit2.Department4Name,"
                                        + "interunit2.ManagerName,"
                                        + "interunit2.UserTypeID1Name,"
                                        + "interunit2.UserTypeID2Name,"
                                        + "employee.MobilePhone AS ManagerMobilePhone "
                                + "FROM    dbo.vwCRM_Interunit AS a "
                                        + "LEFT JOIN dbo.CRM_Region1 AS r1 ON a.Region1 = r1.ID "
                                        + "LEFT JOIN dbo.CRM_Region2 AS r2 ON a.Region2 = r2.ID "
                                        + "LEFT JOIN dbo.CRM_Region3 AS r3 ON a.Region3 = r3.ID "
                                        + "LEFT JOIN dbo.CRM_Region4 AS r4 ON a.Region4 = r4.ID "
                                        + "LEFT JOIN dbo.CRM_SystemTemplet as t on a.UsetempletID=t.TempletID "
                                        + "LEFT JOIN dbo.CRM_Interunit2 as interunit2 on a.ID = interunit2.interunitID "
                                        + "LEFT JOIN dbo.CRM_Employee as employee on a.ManagerTypeID = employee.TypeID "
                                + "WHERE a.TypeID=@TypeId";


                using (DbCommand cmdSelect = DbInstance.GetSqlStringCommand(sql))
                {
                    // typeId is bound as a parameter, not concatenated into the SQL text, so the
                    // same text is sent for every lookup.
                    DbInstance.AddInParameter(cmdSelect, "@TypeId", DbType.String, typeId);

                    DataTable dtInterunit = DbInstance.ExecuteDataSet(cmdSelect).Tables[0];

                    // The returned DataRow still belongs to its DataTable, and callers read
                    // columns by name, such as Region1Name or ManagerMobilePhone.
                    return dtInterunit.Rows.Count > 0 ? dtInterunit.Rows[0] : null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// 根据条件查找往来单位列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter">往来单位查询条件</param>
        /// <returns>查询到的往来单位信息</returns>
        public DataTable SelectCoInterunitList(string usertypeid, InterunitSearchFilter filter)
        {
            #region 根据条件查找往来单位列表

            // Runs the paged list procedure with each filter field as a parameter, writes the
            // total record count back into filter.TotalCount and returns the rows. The filter is
            // changed in place: blank Keywords become an empty string and blank ExceludeTypeIDs
            // become null, and the caller sees these values afterwards. A null filter throws and
            // is reported as ProgramException.
            try
            {
                if (string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = string.Empty;
                }
                if ( string.IsNullOrWhiteSpace(filter.ExceludeTypeIDs))
                {
                    filter.ExceludeTypeIDs = null;
                }

                string spName = "spCRM_interunitListforQury_2";

                using (DbCommand cmdSelect = DbInstance.GetStoredProcCommand(spName))
                {
                    // Non-blank keywords are trimmed and then passed through ReplaceSqlInjectChar,
                    // so '  abc ' goes out as 'abc'. Blank input was already set to an empty
                    // string above and is sent as such.
                    DbInstance.AddInParameter(cmdSelect, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords.Trim()));
                    DbInstance.AddInParameter(cmdSelect, "@chvStyle", DbType.String, filter.StyleTypeId);                //往来单位大类
                    // Classification filters 1 to 4 and 6 to 8, the search column and the sort
                    // settings are all bound as DbType.String and passed as the filter holds them.
                    DbInstance.AddInParameter(cmdSelect, "@intClassification1", DbType.String, filter.Classification1);  //按分类
                    DbInstance.AddInParameter(cmdSelect, "@intClassification2", DbType.String, filter.Classification2);  //按分类
                    DbInstance.AddInParameter(cmdSelect, "@intClassification3", DbType.String, filter.Classification3);  //按分类
                    DbInstance.AddInParameter(cmdSelect, "@intClassification4", DbType.String, filter.Classification4);  //按分类
                    DbInstance.AddInParameter(cmdSelect, "@strClassification6", DbType.String, filter.Classification6);  //按分类名称搜索
                    DbInstance.AddInParameter(cmdSelect, "@strClassification7", DbType.String, filter.Classification7);  //按分类名称搜索
                    DbInstance.AddInParameter(cmdSelect, "@strClassification8", DbType.String, filter.Classification8);  //按分类名称搜索
                    // Creation-date and modification-date bounds are two separate pairs, and each
                    // bound is sent without any check against its partner.
                    DbInstance.AddInParameter(cmdSelect, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);  //添加时间起
                    DbInstance.AddInParameter(cmdSelect, "@intClass", DbType.String, filter.KeywordsColumnName);          //搜索列
                    DbInstance.AddInParameter(cmdSelect, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);    //添加时间止
                    DbInstance.AddInParameter(cmdSelect, "@dtmDateLowerLimitModify", DbType.DateTime, filter.StartModifyDate);//修改时间起
                    DbInstance.AddInParameter(cmdSelect, "@dtmDateUpperLimitModify", DbType.DateTime, filter.EndModifyDate);  //修改时间止
                    DbInstance.AddInParameter(cmdSelect, "@chvDepartment", DbType.String, filter.Department);           //所属部门
                    DbInstance.AddInParameter(cmdSelect, "@chvEmployeeTypeID", DbType.String, usertypeid);              //查询员工的id
                    // The excluded IDs travel as one string, which is null when the caller
                    // supplied only whitespace or nothing.
                    DbInstance.AddInParameter(cmdSelect, "@exceludes", DbType.String, filter.ExceludeTypeIDs);          //排除的往来单位ID
                    // PageIndex and PageSize go to @intPageNo and @intCount unchanged; this method
                    // does not check their range.
                    DbInstance.AddInParameter(cmdSelect, "@intPageNo", DbType.Int32, filter.PageIndex);                 //起始页
                    DbInstance.AddInParameter(cmdSelect, "@intCount", DbType.Int32, filter.PageSize);                   //每页记录数
                    DbInstance.AddInParameter(cmdSelect, "@sortColumn", DbType.String, filter.SortColumn);             //排序列
                    DbInstance.AddInParameter(cmdSelect, "@sortOrder", DbType.String, filter.SortOrder);               //排序方向

                    DataTable dttemp = DbInstance.ExecuteDataSet(cmdSelect).Tables[0];

                    // The total comes from the RecordCount column of the first row only, read with
                    // an unboxing (int) cast, so that column must hold an Int32. If the first row
                    // has RecordCount 53 and the table holds 20 rows, TotalCount becomes 53 and
                    // the 20 rows are returned.
                    if (dttemp.Rows.Count > 0)
                    {
                        filter.TotalCount = (int)dttemp.Rows[0]["RecordCount"];
                    }
                    else
                    {
                        // An empty result sets TotalCount to 0, whatever the reason, because there
                        // is no row to read RecordCount from.
                        filter.TotalCount = 0;
                    }

                    return dttemp;
                }
            }
            catch (CrmCustomException)
            {
                // Same exception mapping as the other methods: custom exceptions pass through,
                // database and other failures are logged and wrapped in ProgramException.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex);
                throw new ProgramException(ex.Message);
            }

            #endregion
        }
    }
}
