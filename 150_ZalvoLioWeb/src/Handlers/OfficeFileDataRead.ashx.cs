/*
 * Returns a stored Word document's bytes for a business object, choosing the lookup by the runType
 * request value. With "1" the document is found by objId alone; with "2" it is found by object
 * type and id, and if no bytes are stored, an HTML page built from a contract's or topic's
 * description is sent instead. Stored bytes are copied to the response in 1024-byte chunks with a
 * flush after each, and the final partial chunk is written separately. Any other runType writes
 * nothing, and in both branches the data reader is closed and disposed once output is done.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using ZalvoLio.Business.Flow;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using ZalvoLio.Business.BBS;
namespace ZalvoLio.Web.Handlers
{
    public class OfficeFileDataRead : IHttpHandler, IRequiresSessionState, IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string runType = string.Empty;
            string objType = string.Empty;
            string objId = string.Empty;
            if (context.Request["runType"] != null) runType = context.Request["runType"];
            if (context.Request["objType"] != null) objType = context.Request["objType"];
            if (context.Request["objId"] != null) objId = context.Request["objId"];
            LoginUserInfo currUser = WebCurrentUserInfo.CurrentUserInfo;
            if ("1".Equals(runType))
            {
                IDataReader filestream = new TypeTemplateManager(currUser).GetWordStream(objId);
                // Only the first row is examined; a missing row or a DBNull OfficeFileData falls
                // to the empty-response branch.
                if (filestream.Read() && filestream["OfficeFileData"] != DBNull.Value)
                {
                    context.Response.ContentType = "applcation/octet-stream";
                    var buffer = new byte[1024];
                    long dataIndex = 0;
                    long bufferLen = 0;
                    //读取的位置
                    bufferLen = filestream.GetBytes(0, dataIndex, buffer, 0, 1024);
                    // A full chunk means more may follow; e.g. a 2500-byte value yields 1024 and
                    // 1024 inside the loop, then 452 ends it with dataIndex at 2048.
                    while (bufferLen == 1024)
                    {
                        //读取下一个位置
                        dataIndex += bufferLen;
                        context.Response.BinaryWrite(buffer);
                        context.Response.Flush();
                        bufferLen = filestream.GetBytes(0, dataIndex, buffer, 0, 1024);
                    }
                    // The tail buffer is sized to exactly the bytes left, so stale bytes from the
                    // previous full chunk are not sent; when the length is an exact multiple of
                    // 1024 the tail is zero-length.
                    var incompleteBuffer = new Byte[bufferLen];
                    filestream.GetBytes(0, dataIndex, incompleteBuffer, 0, (int)bufferLen);
                    context.Response.BinaryWrite(incompleteBuffer);
                    context.Response.Flush();
                }
                else
                {
                    context.Response.ContentType = "applcation/octet-stream";
                    // Encoding an empty string gives zero bytes, so the client receives an empty
                    // body.
                    context.Response.BinaryWrite(System.Text.Encoding.UTF8.GetBytes(""));
                    context.Response.Flush();
                }
                filestream.Close();
                filestream.Dispose();
            }else if("2".Equals(runType)){
                // objType must be numeric; Convert.ToInt32 throws FormatException on an empty or
                // non-numeric value.
                IDataReader filestream = new TypeTemplateManager(currUser).GetWordStream((CrmBizObjectType)Convert.ToInt32(objType), objId);
                if (filestream.Read() && filestream["OfficeFileData"] != DBNull.Value)
                {
                    context.Response.ContentType = "applcation/octet-stream";
                    var buffer = new byte[1024];
                    long dataIndex = 0;
                    long bufferLen = 0;
                    //读取的位置
                    bufferLen = filestream.GetBytes(0, dataIndex, buffer, 0, 1024);
                    while (bufferLen == 1024)
                    {
                        //读取下一个位置
                        dataIndex += bufferLen;
                        context.Response.BinaryWrite(buffer);
                        context.Response.Flush();
                        bufferLen = filestream.GetBytes(0, dataIndex, buffer, 0, 1024);
                    }
                    var incompleteBuffer = new Byte[bufferLen];
                    filestream.GetBytes(0, dataIndex, incompleteBuffer, 0, (int)bufferLen);
                    context.Response.BinaryWrite(incompleteBuffer);
                    context.Response.Flush();
                }
                else
                {
                    //查询合同
                    string resultHTML = string.Empty;
                    // Only Contract and Topic supply a description; for any other object type
                    // resultHTML stays empty and an empty page body is sent.
                    if (Convert.ToInt32(objType) == (int)CrmBizObjectType.Contract)
                    {
                        ContractManager mng = new ContractManager(currUser) { };
                        resultHTML = mng.GetConractDetails(objId).Description;
                    }else if(Convert.ToInt32(objType) == (int)CrmBizObjectType.Topic){
                        BBsTopicManager topicManager = new BBsTopicManager(currUser);
                        // Takes the description of the first entry in the topic's list whose
                        // TypeID equals objId.
                        resultHTML = topicManager.GetTopicInfo(objId, true, 0, 0).List.Find(p => p.TypeID == objId).Description;
                    }
                    // The description becomes the body of a minimal XHTML page whose charset meta
                    // matches the UTF-8 encoding used when writing it.
                    string outHTML = "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\"><html><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><head><title> New Document </title></head><body>" + resultHTML + "</body></html>";
                    context.Response.ContentType = "applcation/octet-stream";
                    context.Response.BinaryWrite(System.Text.Encoding.UTF8.GetBytes(outHTML));
                    context.Response.Flush();
                }
                // Runs after both the stored-bytes and the HTML fallback paths, so the reader is
                // released either way.
                filestream.Close();
                filestream.Dispose();
            }
        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
