/*
 * Turns a batch of customer import input into one XML document and stores it as a draft through a
 * stored procedure, then lists, loads, deletes or checks drafts by name with parameterized SQL.
 * InsertDraft builds the XML with XmlAttr and XmlCData, so attribute values and CDATA text can
 * hold any characters. SelectDraftList and SelectDraft join the draft table to the four
 * classification tables, so a draft shows up only when all four classification IDs match a row.
 * Every public method handles failures the same way: custom exceptions pass through, and any other
 * error is logged and rethrown as a ProgramException.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using ZalvoLio.Common;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户批量导入草稿管理数据层
    /// </summary>
    public class InterunitDraftManageDAL : CrmDalBase
    {
        /// <summary>
        /// 插入草稿
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="draftName"></param>
        /// <param name="bacthInfo"></param>
        public void InsertDraft(string usertypeid, string draftName, InterunitBacthInputInfo bacthInfo)
        {
            // CrmCustomException is rethrown as it is. A DbException or any other exception is
            // logged in full and then replaced by a ProgramException that carries only the
            // message, so callers never see the raw provider exception.
            try
            {
                #region 添加业主草稿文档
                // 512 is only the starting capacity. The builder grows as needed for large item
                // lists.
                StringBuilder xmlbuilder = new StringBuilder(512);
                xmlbuilder.Append("<Root>");
                // Each attribute value goes through XmlAttr, so quotes, ampersands and angle
                // brackets become entities. IsAutoBuildSerialNumber goes through Convert.ToInt32
                // instead and is written as a number. BaseInfo is not closed here: the CoObject
                // element and every Interunit element are nested inside it and closed after the
                // loop.
                xmlbuilder.AppendFormat("<BaseInfo StyleTypeId=\"{0}\" DepartmentTypeId=\"{1}\" CreatorTypeID=\"{2}\" Classification1=\"{3}\" Classification2=\"{4}\" Classification3=\"{5}\" Classification4=\"{6}\" IsAutoBuildSerialNumber=\"{7}\" TemplateId=\"{8}\">",
                    XmlAttr(bacthInfo.StyleTypeId), XmlAttr(bacthInfo.DepartmentTypeId), XmlAttr(bacthInfo.CreatorTypeID), XmlAttr(bacthInfo.Classification1), XmlAttr(bacthInfo.Classification2), XmlAttr(bacthInfo.Classification3), XmlAttr(bacthInfo.Classification4), Convert.ToInt32(bacthInfo.IsAutoBuildSerialNumber),XmlAttr(bacthInfo.TemplateId));
                // ContentLen counts the characters of the raw content before XmlCData touches it.
                // For example, "abc" gives 3, and null or empty content gives 0.
                xmlbuilder.AppendFormat("<CoObject Type=\"{0}\" ContentLen=\"{1}\">", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.InterSaleRecord),
                    string.IsNullOrEmpty(bacthInfo.CoObjectContent) ? 0 : bacthInfo.CoObjectContent.Length);
                // The subject and content sit in CDATA sections, so their text is not
                // entity-escaped. XmlCData only splits any "]]>" so the section cannot end early.
                xmlbuilder.AppendFormat("<Subject><![CDATA[{0}]]></Subject>", XmlCData(bacthInfo.CoObjectSubject));
                xmlbuilder.AppendFormat("<Content><![CDATA[{0}]]></Content>", XmlCData(bacthInfo.CoObjectContent));
                xmlbuilder.Append("</CoObject>");
                // Each item becomes one Interunit element. An empty Items list still writes a
                // draft that has only BaseInfo and CoObject.
                foreach (var i in bacthInfo.Items)
                {
                    xmlbuilder.Append("<Interunit>");
                    xmlbuilder.AppendFormat("<SerialNumber><![CDATA[{0}]]></SerialNumber>", XmlCData(i.SerialNumber));
                    xmlbuilder.AppendFormat("<Name><![CDATA[{0}]]></Name>", XmlCData(i.Name));
                    xmlbuilder.AppendFormat("<Telephone><![CDATA[{0}]]></Telephone>", XmlCData(i.Telephone));
                    xmlbuilder.AppendFormat("<Email><![CDATA[{0}]]></Email>", XmlCData(i.Email));
                    // The item's Main value is stored under the element name Field4.
                    xmlbuilder.AppendFormat("<Field4><![CDATA[{0}]]></Field4>", XmlCData(i.Main));
                    xmlbuilder.AppendFormat("<FullAddress><![CDATA[{0}]]></FullAddress>", XmlCData(i.FullAddress));
                    // When a contact is null, its LinkMan1 elements are left out entirely rather
                    // than written empty.
                    if (i.LinkMan1 != null)
                    {
                        xmlbuilder.AppendFormat("<LinkMan1Name><![CDATA[{0}]]></LinkMan1Name>", XmlCData(i.LinkMan1.Name));
                        // Sex is written as the text from its ToString.
                        xmlbuilder.AppendFormat("<LinkMan1Sex><![CDATA[{0}]]></LinkMan1Sex>", XmlCData(i.LinkMan1.Sex.ToString()));
                        xmlbuilder.AppendFormat("<LinkMan1Job><![CDATA[{0}]]></LinkMan1Job>", XmlCData(i.LinkMan1.Job));
                        xmlbuilder.AppendFormat("<LinkMan1Mobilephone><![CDATA[{0}]]></LinkMan1Mobilephone>", XmlCData(i.LinkMan1.Mobilephone));
                        xmlbuilder.AppendFormat("<LinkMan1OfficePhone><![CDATA[{0}]]></LinkMan1OfficePhone>", XmlCData(i.LinkMan1.OfficePhone));
                        xmlbuilder.AppendFormat("<LinkMan1PersonEMail><![CDATA[{0}]]></LinkMan1PersonEMail>", XmlCData(i.LinkMan1.PersonEMail));
                    }
                    // Same rule for the second contact: no LinkMan2 elements are written when it
                    // is null.
                    if (i.LinkMan2 != null)
                    {
                        xmlbuilder.AppendFormat("<LinkMan2Name><![CDATA[{0}]]></LinkMan2Name>", XmlCData(i.LinkMan2.Name));
                        xmlbuilder.AppendFormat("<LinkMan2Sex><![CDATA[{0}]]></LinkMan2Sex>", XmlCData(i.LinkMan2.Sex.ToString()));
                        xmlbuilder.AppendFormat("<LinkMan2Job><![CDATA[{0}]]></LinkMan2Job>", XmlCData(i.LinkMan2.Job));
                        xmlbuilder.AppendFormat("<LinkMan2Mobilephone><![CDATA[{0}]]></LinkMan2Mobilephone>", XmlCData(i.LinkMan2.Mobilephone));
                        xmlbuilder.AppendFormat("<LinkMan2OfficePhone><![CDATA[{0}]]></LinkMan2OfficePhone>", XmlCData(i.LinkMan2.OfficePhone));
                        xmlbuilder.AppendFormat("<LinkMan2PersonEMail><![CDATA[{0}]]></LinkMan2PersonEMail>", XmlCData(i.LinkMan2.PersonEMail));
                    }
                    xmlbuilder.Append("</Interunit>");
                }

                // This closes the BaseInfo element opened before CoObject, then the Root element.
                xmlbuilder.Append("</BaseInfo>");
                xmlbuilder.Append("</Root>");
                #endregion

                // The stored procedure gets the whole batch as a single string parameter, together
                // with the draft name and the creator.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitDraftInsert"))
                {
                    DbInstance.AddInParameter(cmd, "@DraftName", DbType.String, draftName);
                    DbInstance.AddInParameter(cmd, "@InterunitXML", DbType.String, xmlbuilder.ToString());
                    // The parameter name is spelled @CreateorTypeID, and that spelling is the one
                    // this code binds. SelectDraftList uses the same name.
                    DbInstance.AddInParameter(cmd, "@CreateorTypeID", DbType.String, usertypeid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text goes to the log, but only ex.Message travels on in the
                // ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询接口草稿列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <returns></returns>
        public DataTable SelectDraftList(string usertypeid)
        {
            try
            {
                // The four INNER JOINs drop any draft whose classification ID has no match. The
                // LEFT JOIN to the employee table keeps the draft and returns a null CreatorName
                // when no employee has that TypeID. Only drafts created by the given user type ID
                // are returned.
                string Sql = @"SELECT  a.Id ,
                                    a.Name ,
                                    a.StyleTypeID ,
                                    a.DeptTypeID ,
                                    a.CreatorTypeID ,
                                    a.CreatorDate,
                                    f.Name AS CreatorName,
                                    b.TypeID AS Classification1 ,
                                    c.TypeID AS Classification2 ,
                                    d.TypeID AS Classification3 ,
                                    e.TypeID AS Classification4 ,
                                    a.CoType ,
                                    a.CoObjTxt ,
                                    a.CoObjSubject ,
                                    a.IsAutoNum
                            FROM    dbo.CRM_InterBatchAddDraft AS a
                                    INNER JOIN dbo.CRM_InterunitClassification1 AS b ON a.InterunitClassification1 = b.ID
                                    INNER JOIN dbo.CRM_InterunitClassification2 AS c ON a.InterunitClassification2 = c.ID
                                    INNER JOIN dbo.CRM_InterunitClassification3 AS d ON a.InterunitClassification3 = d.ID
                                    INNER JOIN dbo.CRM_InterunitClassification4 AS e ON a.InterunitClassification4 = e.ID 
                                    LEFT JOIN dbo.CRM_Employee AS f ON a.CreatorTypeID=f.TypeID
                            WHERE a.CreatorTypeID =@CreateorTypeID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    DbInstance.AddInParameter(cmd, "@CreateorTypeID", DbType.String, usertypeid);
                    // The query has one SELECT, so only Tables[0] is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取草稿详细
        /// </summary>
        /// <param name="draftid"></param>
        /// <returns></returns>
        public DataSet SelectDraft(int draftid)
        {
            try
            {
                // Two statements run in one command. The first returns the draft header, with
                // TemplateId taken from the style table through a LEFT JOIN, so it can be null.
                // The second returns all detail rows for the same draft ID.
                string Sql = @"SELECT  a.Id ,
                                    a.Name ,
                                    a.StyleTypeID ,
                                    a.DeptTypeID ,
                                    a.CreatorTypeID ,
                                    b.TypeID AS Classification1 ,
                                    c.TypeID AS Classification2 ,
                                    d.TypeID AS Classification3 ,
                                    e.TypeID AS Classification4 ,
                                    a.CoType ,
                                    a.CoObjTxt ,
                                    a.CoObjTxtLen,
                                    a.CoObjSubject ,
                                    a.IsAutoNum,
                                    f.UsetempletID AS TemplateId
                            FROM    dbo.CRM_InterBatchAddDraft AS a
                                    INNER JOIN dbo.CRM_InterunitClassification1 AS b ON a.InterunitClassification1 = b.ID
                                    INNER JOIN dbo.CRM_InterunitClassification2 AS c ON a.InterunitClassification2 = c.ID
                                    INNER JOIN dbo.CRM_InterunitClassification3 AS d ON a.InterunitClassification3 = d.ID
                                    INNER JOIN dbo.CRM_InterunitClassification4 AS e ON a.InterunitClassification4 = e.ID 
                                    LEFT JOIN dbo.CRM_InterunitStyle AS f ON a.StyleTypeID=f.TypeID
                            WHERE a.id =@DraftID;
                            SELECT * FROM dbo.CRM_InterunitDraftDetial WHERE DraftId=@DraftID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    DbInstance.AddInParameter(cmd,"@DraftID",DbType.Int32,draftid);
                    // The whole DataSet is returned: Tables[0] holds the header (no row if the ID
                    // is unknown) and Tables[1] holds the detail rows.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除草稿
        /// </summary>
        /// <param name="draftid"></param>
        public void DeleteDraft(int draftid)
        {
            try
            {
                // Both DELETE statements run in one batch, detail rows first and then the draft
                // row itself. An unknown ID simply deletes nothing.
                string Sql = @"DELETE CRM_InterunitDraftDetial WHERE DraftId=@DraftId;
                                DELETE CRM_InterBatchAddDraft WHERE Id=@DraftId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    DbInstance.AddInParameter(cmd, "@DraftId", DbType.Int32, draftid);
                    DbInstance.ExecuteNonQuery(cmd);
                }


            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        private static string XmlAttr(object value)
        {
            // A null value becomes an empty string through Convert.ToString.
            // SecurityElement.Escape then replaces XML special characters with entities, so "A&B"
            // becomes "A&amp;B".
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Prepares text for a CDATA section by splitting every "]]&gt;" across two sections.
        /// </summary>
        private static string XmlCData(object value)
        {
            string s = Convert.ToString(value);
            // For example, "a]]>b" becomes "a]]]]><![CDATA[>b". Wrapped by the caller, a parser
            // reads "a]]" and then ">b", which rebuilds "a]]>b".
            return s == null ? null : s.Replace("]]>", "]]]]><![CDATA[>");
        }

        public bool IsExist(string draftName)
        {
            try
            {
                // The name is matched across all drafts, whatever user created them.
                string Sql = @"SELECT 1 FROM dbo.CRM_InterBatchAddDraft WHERE Name=@Name";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, draftName);
                    // ExecuteScalar returns null when no row matches, so any draft with this name
                    // gives true.
                    return DbInstance.ExecuteScalar(cmd) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
