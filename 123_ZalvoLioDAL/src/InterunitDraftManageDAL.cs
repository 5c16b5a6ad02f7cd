/*
 * Stores batch customer-entry drafts: one draft header plus detail rows, which the database builds
 * from an XML document passed to a stored procedure. It can also list the current user's drafts,
 * load one draft as a header and its details, delete a draft, and check whether a draft name is
 * taken. Each method runs its own command through DbInstance, and any failure other than a
 * CrmCustomException is logged and rethrown as ProgramException.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Text;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    public class InterunitDraftManageDAL : CrmDalBase
    {
        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="bacthInfo"></param>
        public void InsertDraft(string draftName, InterunitBacthInputInfo bacthInfo)
        {
            try
            {
                StringBuilder xsetXML = new StringBuilder(512);
                xsetXML.Append("<Root>");
                // The batch-wide settings become attributes of BaseInfo, and
                // IsAutoBuildSerialNumber is sent as an integer. Values are inserted as they are
                // by string.Format, and a null field becomes an empty attribute.
                xsetXML.AppendFormat("<BaseInfo StyleTypeId=\"{0}\" DepartmentTypeId=\"{1}\" CreatorTypeID=\"{2}\" Classification1=\"{3}\" Classification2=\"{4}\" Classification3=\"{5}\" Classification4=\"{6}\" IsAutoBuildSerialNumber=\"{7}\" TemplateId=\"{8}\">",
                    bacthInfo.StyleTypeId, bacthInfo.DepartmentTypeId, bacthInfo.CreatorTypeID, bacthInfo.Classification1, bacthInfo.Classification2, bacthInfo.Classification3, bacthInfo.Classification4, Convert.ToInt32(bacthInfo.IsAutoBuildSerialNumber), bacthInfo.TemplateId);
                
                // The communication type is always the stored string for BusinessCommunication.
                // ContentLen is 0 for null or empty content, and otherwise its character count, so
                // "hello" gives 5.
                xsetXML.AppendFormat("<CoObject Type=\"{0}\" ContentLen=\"{1}\">", CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.BusinessCommunication), string.IsNullOrEmpty(bacthInfo.CoObjectContent)?0: bacthInfo.CoObjectContent.Length);
                // The subject and content go inside CDATA sections; a null value formats as an
                // empty section.
                xsetXML.AppendFormat("<Subject><![CDATA[{0}]]></Subject>", bacthInfo.CoObjectSubject);
                xsetXML.AppendFormat("<Content><![CDATA[{0}]]></Content>", bacthInfo.CoObjectContent);
                xsetXML.Append("</CoObject>");
                //多客户档案
                foreach (InterunitBacthInputItemInfo item in bacthInfo.Items)
                {
                    //客户详细内容
                    xsetXML.Append("<Interunit>");
                    
                    xsetXML.AppendFormat("<SerialNumber><![CDATA[{0}]]></SerialNumber>", item.SerialNumber);
                    xsetXML.AppendFormat("<Name><![CDATA[{0}]]></Name>", item.Name);
                    xsetXML.AppendFormat("<Telephone><![CDATA[{0}]]></Telephone>", item.Telephone);

                    // Contact elements are written only when that contact exists. For a missing
                    // contact the elements are left out entirely rather than written empty.
                    if (item.LinkMan1 != null)
                    {
                        xsetXML.AppendFormat("<LinkMan1Name><![CDATA[{0}]]></LinkMan1Name>", item.LinkMan1.Name);
                        // Sex is written through ToString, so its text form is whatever that type
                        // produces.
                        xsetXML.AppendFormat("<LinkMan1Sex><![CDATA[{0}]]></LinkMan1Sex>", item.LinkMan1.Sex.ToString());
                        xsetXML.AppendFormat("<LinkMan1Job><![CDATA[{0}]]></LinkMan1Job>", item.LinkMan1.Job);
                        xsetXML.AppendFormat("<LinkMan1Mobilephone><![CDATA[{0}]]></LinkMan1Mobilephone>", item.LinkMan1.Mobilephone);
                        xsetXML.AppendFormat("<LinkMan1OfficePhone><![CDATA[{0}]]></LinkMan1OfficePhone>", item.LinkMan1.OfficePhone);
                        xsetXML.AppendFormat("<LinkMan1PersonEMail><![CDATA[{0}]]></LinkMan1PersonEMail>", item.LinkMan1.PersonEMail);
                    }
                    if (item.LinkMan2 != null)
                    {
                        xsetXML.AppendFormat("<LinkMan2Name><![CDATA[{0}]]></LinkMan2Name>", item.LinkMan2.Name);
                        xsetXML.AppendFormat("<LinkMan2Sex><![CDATA[{0}]]></LinkMan2Sex>", item.LinkMan2.Sex.ToString());
                        xsetXML.AppendFormat("<LinkMan2Job><![CDATA[{0}]]></LinkMan2Job>", item.LinkMan2.Job);
                        xsetXML.AppendFormat("<LinkMan2Mobilephone><![CDATA[{0}]]></LinkMan2Mobilephone>", item.LinkMan2.Mobilephone);
                        xsetXML.AppendFormat("<LinkMan2OfficePhone><![CDATA[{0}]]></LinkMan2OfficePhone>", item.LinkMan2.OfficePhone);
                        xsetXML.AppendFormat("<LinkMan2PersonEMail><![CDATA[{0}]]></LinkMan2PersonEMail>", item.LinkMan2.PersonEMail);
                    }
                    xsetXML.Append("</Interunit>");
                }
                xsetXML.Append("</BaseInfo>");

                xsetXML.Append("</Root>");
                // Runs the stored procedure spCRM_InterunitDraftInsert, passing the draft name,
                // the XML document as a string, and the creator taken from the current user.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitDraftInsert"))
                {
                    DbInstance.AddInParameter(dbCommand, "@DraftName", DbType.String, draftName);
                    DbInstance.AddInParameter(dbCommand, "@InterunitXML", DbType.String, xsetXML.ToString());
                    DbInstance.AddInParameter(dbCommand, "@CreateorTypeID", DbType.String, base.CurrentUserInfo.TypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询草稿列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDraftList()
        {
            try
            {
                // Lists draft headers with their classification type ids and the creator's name.
                // The INNER JOINs drop any draft whose classification ids have no matching row in
                // one of the four tables. The LEFT JOIN keeps a draft whose creator is missing,
                // with CreatorName then null.
                string strCmd = @"SELECT  a.Id ,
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

                
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCmd))
                {
                    // The list is limited to drafts created by the current user.
                    DbInstance.AddInParameter(dbCommand, "@CreateorTypeID", DbType.String, base.CurrentUserInfo.TypeID);

                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询指定的草稿
        /// </summary>
        /// <param name="draftid">草稿id</param>
        /// <returns></returns>
        public DataSet SelectDraft(int draftid)
        {
            try
            {
                // Two statements share the @DraftID parameter. The first returns the header
                // together with the style's template id, and the second returns every detail row
                // of that draft.
                string strCmd = @"SELECT  a.Id ,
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
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@DraftID", DbType.Int32, draftid);
                    // The whole DataSet is returned: Tables[0] holds the header and Tables[1] the
                    // details. An unknown id gives two empty tables.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除草稿
        /// </summary>
        /// <param name="draftid">草稿id</param>
        public void DeleteDraft(int draftid)
        {
            try
            {
                // Detail rows are deleted before the header row, so any constraint tying details
                // to their header is never violated mid-batch. Deleting an id that does not exist
                // changes nothing.
                string strCmd = @"DELETE CRM_InterunitDraftDetial WHERE DraftId=@DraftId;
                                DELETE CRM_InterBatchAddDraft WHERE Id=@DraftId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strCmd))
                {
                    DbInstance.AddInParameter(dbCommand, "@DraftId", DbType.Int32, draftid);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        public bool IsExist(string draftName)
        {
            // Checks the name against all drafts, not only the current user's, unlike
            // SelectDraftList.
            string sql = "SELECT 1 FROM dbo.CRM_InterBatchAddDraft WHERE Name=@Name";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, draftName);
                    // ExecuteScalar returns null when the query yields no row. So one or more
                    // drafts with this name give true, and none gives false.
                    return DbInstance.ExecuteScalar(dbCommand) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


    }
}
