/*
 * Runs as a scheduled Quartz job that takes pending mail tasks from the CRM database and either
 * downloads mail over POP3 into the database or builds and sends one message over SMTP. Execute
 * resets stalled tasks, prepares four reusable commands and passes each matching task row to
 * ExecuteEmailTask. ExecuteEmailTask loads the task detail, calls GetEmail or SendEmail, then
 * writes the task status and a result record. Both helpers report through a ref message and an out
 * code: 0 for success, -1 for a receive run where some messages failed, and -2 for a failure of
 * the whole operation. MailReceiveParameter copies one detail row into the settings GetEmail
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Quartz;
using ZalvoLio.Frame.Log;
using System.IO;
using System.Xml;
using System.Configuration;
using LumiSoft.Net.POP3.Client;
using LumiSoft.Net.Mail;
using System.Data.Common;
using System.Text.RegularExpressions;
using LumiSoft.Net.MIME;
using LumiSoft.Net.SMTP.Client;
using ZalvoLio.Frame.Service;
using ZalvoLio.Tool.QuartzJob;

namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// Quartz calls Execute; the private methods below are called from it and share one Database
    /// and a set of prepared commands whose parameters are set for each task.
    /// </summary>
    public class CheckMailJob : ZalvoLio.Tool.QuartzJob.CRMJob
    {
        /// <summary>
        /// 匹配html中的标签
        /// </summary>
        private const string ImageReg = "<[I|iM|mG|g][^>.]*?[s|Sr|Rc|C]=(\"(?<src>[^\"]+)\"|'(?<src>[^']+)'|(?<src>\\S+))[^>]*>";
        /// <summary>
        /// 收邮件，并保存进数据库
        /// </summary>
        /// <param name="Db">数据库操作对象</param>
        /// <param name="par">收邮件参数</param>
        /// <param name="ErrMsg">错误信息</param>
        /// <param name="ErrCode">错误代号</param>
        private void GetEmail(Database Db, MailReceiveParameter par, ref string ErrMsg, out int ErrCode)
        {
            // Holds the raw byte length of the current message, which is saved as MailSize.
            int iMailSize;
            // The client is created before the try so the finally block can reach it on every
            // path, including a failed Connect or Login.
            POP3_Client mail = new POP3_Client();
            Mail_Message message = null;
            try
            {
                //1. 连接服务器，如果需要使用SSL连接服务器xPop3.UseTLS=true; false 则为普通连接
                mail.Connect(par.Pop3Server, par.Port, par.EnabledSL);
                //2. 登录
                mail.Login(par.UserName, par.Pswd);
                // ErrCode is set only after a successful login. If Connect or Login throws, the
                // outer catch sets -2 instead, so the out parameter is assigned on every path.
                ErrCode = 0;
                //3. 遍历邮件并下载邮件到本地
                if (!Directory.Exists(par.AttachPath))
                {
                    // A missing attachment root ends the run before any message is read, and the
                    // finally block still disconnects.
                    ErrCode = -2;
                    ErrMsg = "附件存放路径不存在！";
                    return;
                }
                string strSendMan, strToMan, strSubject, strCcListAddress, strBcListAddress, strSendDate, strContent, strLocalFileName, strUnique;
                // These three builders, plus strAttachFilesPath, hold parallel newline-separated
                // lists with one entry per saved attachment. They are shared by all messages and
                // cleared for each one.
                StringBuilder attachFileNames = new StringBuilder();
                StringBuilder attachFileNamesSize = new StringBuilder();
                StringBuilder attachFileNamesContentType = new StringBuilder();

                int iAttachCount;
                // isError and iErrorMailCount let a failing message be recorded without stopping
                // the loop over the remaining messages.
                bool isError = false;
                int iErrorMailCount = 0;

                if (par.AttachPath[par.AttachPath.Length - 1] != (char)0x5c)
                {
                    par.AttachPath += "\\";
                }

                // An optional Web.config under the attachment root can override the virtual upload
                // folder through its FileFolder appSetting. Without the file or the key, the
                // default is kept.
                string configPath = System.IO.Path.Combine(par.AttachPath, "Web.config");
                string fileFolder = "/UploadFolder/";

                if (System.IO.File.Exists(configPath))
                {
                    ConfigXmlDocument doc = new ConfigXmlDocument();
                    doc.Load(configPath);
                    XmlNode node = doc.SelectSingleNode("configuration/appSettings/add[@key=\"FileFolder\"]");
                    if (node != null && node.Attributes["value"] != null)
                    {
                        fileFolder = node.Attributes["value"].Value;
                    }
                }

                // With the default, fileFolder becomes "/UploadFolder/Mail/" followed by today's
                // yyyyMMdd and a slash. The trailing slash is trimmed first, so a configured
                // "/Files/" gives "/Files/Mail/..." with no double slash. Stored parts are grouped
                // into one folder per day.
                fileFolder = string.Format("{0}/Mail/{1}/", fileFolder.TrimEnd('/'), DateTime.Now.ToString("yyyyMMdd"));
                // dirPath is the physical form of fileFolder. The leading slash is dropped so
                // Path.Combine appends it under AttachPath rather than treating it as a rooted
                // path, and slashes become backslashes.
                string dirPath = System.IO.Path.Combine(par.AttachPath, fileFolder.TrimStart('/').Replace("/", "\\"));

                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // Both commands are built once, and only their changing parameters are set inside
                // the loop. This query returns a row when the account already stored a message
                // with the given server UID, which is how already-imported mail is skipped.
                DbCommand comCheckEmail = Db.GetSqlStringCommand("select 1 from CRM_ExPanMailBox where MailSettingID=@MailSettingID and UniqueId=@UniqueId");
                Db.AddInParameter(comCheckEmail, "MailSettingID", DbType.Int32, par.MailAccountID);
                Db.AddInParameter(comCheckEmail, "UniqueId", DbType.AnsiString);

                // The save procedure gets fixed values for the account, the receive type, MailType
                // 1 and the virtual folder. The remaining parameters are filled for each message
                // below.
                DbCommand com = Db.GetStoredProcCommand("spCRM_SaveOutMail");
                Db.AddInParameter(com, "ReciveTypeID", DbType.AnsiString, par.EmployeeTypeId);
                Db.AddInParameter(com, "MailCountID", DbType.Int32, par.MailAccountID);
                Db.AddInParameter(com, "Subject", DbType.AnsiString);
                Db.AddInParameter(com, "Content", DbType.String);
                Db.AddInParameter(com, "ReciveMan", DbType.String);
                Db.AddInParameter(com, "SendDate", DbType.AnsiString);
                Db.AddInParameter(com, "SendMan", DbType.AnsiString);
                Db.AddInParameter(com, "MailType", DbType.Int32, 1);
                Db.AddInParameter(com, "MailSize", DbType.Int32);
                Db.AddInParameter(com, "CcListAddress", DbType.String);
                Db.AddInParameter(com, "BcListAddress", DbType.String);
                Db.AddInParameter(com, "AttachFileNames", DbType.String);
                Db.AddInParameter(com, "AttachVirPath", DbType.AnsiString, fileFolder);
                Db.AddInParameter(com, "AttachFileNamesSize", DbType.String);
                Db.AddInParameter(com, "AttachFileNamesContentType", DbType.String);
                Db.AddInParameter(com, "AllAttachFiles", DbType.String);
                Db.AddInParameter(com, "UniqueId", DbType.String);

                StringBuilder strAttachFilesPath = new StringBuilder();
                int iMailCount = 0;
                // Each message is handled in its own try. A download, parse, file or database
                // error on one message is counted, and the loop moves on.
                foreach (POP3_ClientMessage m in mail.Messages)
                {
                    try
                    {
                        Db.SetParameterValue(comCheckEmail, "UniqueId", m.UID);
                        // ExecuteScalar yields null when the lookup finds no row. Only then is the
                        // message downloaded, parsed and saved, so running the job again does not
                        // duplicate mail.
                        if (Db.ExecuteScalar(comCheckEmail) == null)
                        {//当数据库不存在该邮件时，才是有效的可以继续往下执行
                            strUnique = m.UID;
                            //3.1 取出ed
                            byte[] buffer = m.MessageToByte();
                            // MailSize is the size of the raw downloaded message in bytes, not the
                            // size of the decoded body.
                            iMailSize = buffer.Length;
                            //3.2 解析
                            message = Mail_Message.ParseFromByte(buffer);
                            //3.4 获取邮件信息
                            //寄件人
                            strSendMan = (message.From != null && message.From.Count > 0) ? message.From[0].Address : string.Empty;
                            //收件人
                            if (message.To != null && message.To.Count > 0)
                            {
                                // Address lists are joined with ';' using each address's ToString
                                // form. A missing or empty list becomes an empty string, and the
                                // Cc and Bcc lists below follow the same rule.
                                strToMan = string.Join(";", message.To.Cast<Mail_t_Address>().Select(ff => ff.ToString()));
                            }
                            else
                            {
                                strToMan = string.Empty;
                            }
                            //抄送列表
                            if (message.Cc != null && message.Cc.Count > 0)
                            {
                                strCcListAddress = string.Join(";", message.Cc.Cast<Mail_t_Address>().Select(ff => ff.ToString()));
                            }
                            else
                            {
                                strCcListAddress = string.Empty;
                            }
                            //密送列表
                            if (message.Bcc != null && message.Bcc.Count > 0)
                            {
                                strBcListAddress = string.Join(";", message.Bcc.Cast<Mail_t_Address>().Select(ff => ff.ToString()));
                            }
                            else
                            {
                                strBcListAddress = string.Empty;
                            }
                            //邮件主题
                            strSubject = string.IsNullOrWhiteSpace(message.Subject) ? "空主题" : message.Subject;
                            //邮件发送时间
                            strSendDate = message.Date.ToString();
                            //邮件内容
                            if (!string.IsNullOrWhiteSpace(message.BodyHtmlText))
                            {
                                // An HTML body is preferred. A text-only body is HTML-encoded and
                                // wrapped in a pre element so its line breaks show in an HTML
                                // view. A message with neither body gets empty content.
                                strContent = message.BodyHtmlText;
                            }
                            else if (!string.IsNullOrWhiteSpace(message.BodyText))
                            {
                                strContent = "<pre>" + System.Net.WebUtility.HtmlEncode(message.BodyText) + "</pre>";
                            }
                            else
                            {
                                strContent = "";
                            }
                            // Clearing here is required because the builders are reused across all
                            // messages of the run; otherwise one message's attachments would carry
                            // over into the next.
                            strAttachFilesPath.Clear();
                            attachFileNames.Clear();
                            attachFileNamesSize.Clear();
                            attachFileNamesContentType.Clear();
                            //遍历附件，如果有进行下载
                            strLocalFileName = string.Empty;
                            // iAttachCount counts every saved part, whether attachment or inline.
                            // It decides whether an attachment entry gets a leading newline
                            // separator.
                            iAttachCount = 0;
                            // Only single-part bodies carry data to save; multipart containers
                            // returned by GetAttachments fail this type check and are skipped.
                            foreach (MIME_Entity ent in message.GetAttachments(true, true))
                            {
                                if (ent.Body is LumiSoft.Net.MIME.MIME_b_SinglepartBase)
                                {
                                    byte[] attch = ((MIME_b_SinglepartBase)ent.Body).Data;
                                    // Every saved part gets a new GUID file name with the original
                                    // extension added. Two parts with the same declared name in
                                    // one day's folder therefore get different files.
                                    strLocalFileName = Guid.NewGuid().ToString();
                                    if (ent.ContentDisposition != null && ent.ContentDisposition.DispositionType == MIME_DispositionTypes.Attachment)
                                    {
                                        // Carriage returns, line feeds and the literal text shown
                                        // are stripped from the declared file name before its
                                        // extension and display name are taken.
                                        ent.ContentDisposition.Param_FileName = (ent.ContentDisposition.Param_FileName ?? "").Replace("\r", "").Replace("\n", "").Replace("FTN APAC FULL", "");
                                        strLocalFileName += System.IO.Path.GetExtension(ent.ContentDisposition.Param_FileName);
                                        if (iAttachCount > 0)
                                        {
                                            attachFileNames.Append("\r\n");
                                            attachFileNames.Append(ent.ContentDisposition.Param_FileName);
                                            attachFileNamesSize.Append("\r\n");
                                            attachFileNamesSize.Append(ent.ContentDisposition.Param_Size);
                                            attachFileNamesContentType.Append("\r\n");
                                            attachFileNamesContentType.Append(ent.Body.MediaType);
                                            strAttachFilesPath.Append("\r\n");
                                            // AllAttachFiles entries are virtual paths made of
                                            // fileFolder plus the GUID name, matching where the
                                            // bytes are written under dirPath.
                                            strAttachFilesPath.Append(fileFolder + strLocalFileName);
                                        }
                                        else
                                        {
                                            attachFileNames.Append(ent.ContentDisposition.Param_FileName);
                                            attachFileNamesSize.Append(ent.ContentDisposition.Param_Size);
                                            attachFileNamesContentType.Append(ent.Body.MediaType);
                                            strAttachFilesPath.Append(fileFolder + strLocalFileName);
                                        }
                                    }
                                    else if (ent.ContentDisposition == null && ent.ContentType != null || ent.ContentDisposition != null && ent.ContentDisposition.DispositionType == MIME_DispositionTypes.Inline)
                                    {
                                        // Parts with no disposition but a content type, and parts
                                        // with an inline disposition, are treated as embedded
                                        // resources. Their extension comes from the MIME type, and
                                        // their cid: references in the saved content are rewritten
                                        // to the stored file.
                                        strLocalFileName += LumiSoft.Net.MIME.MIME_Utils.GetExtension(ent.ContentType.TypeWithSubtype);
                                        ent.ContentID = string.IsNullOrWhiteSpace(ent.ContentID) ? "" : ent.ContentID.Replace("<", "").Replace(">", "");
                                        // A Content-ID of <img1> becomes img1, and "cid:img1" in
                                        // the HTML becomes "~" plus fileFolder plus the GUID name,
                                        // a virtual path relative to the web application.
                                        strContent = strContent.Replace("cid:" + ent.ContentID, "~" + fileFolder + strLocalFileName);
                                    }
                                    else
                                    {
                                        // Parts with any other disposition are neither written to
                                        // disk nor listed, and they do not raise iAttachCount.
                                        continue;
                                    }
                                    // FileMode.Create overwrites an existing file of the same
                                    // name; the GUID name keeps such clashes out of normal use.
                                    using (FileStream fs = new FileStream(System.IO.Path.Combine(dirPath, strLocalFileName), FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        fs.Position = 0;
                                        fs.Write(attch, 0, attch.Length);
                                        fs.Close();
                                        fs.Dispose();
                                    }
                                    iAttachCount += 1;
                                }
                            }
                            // Parameters are set only after every part has been processed, because
                            // inline parts may have rewritten strContent.
                            Db.SetParameterValue(com, "Subject", strSubject);
                            Db.SetParameterValue(com, "Content", strContent);
                            Db.SetParameterValue(com, "ReciveMan", strToMan);
                            Db.SetParameterValue(com, "SendDate", strSendDate);
                            Db.SetParameterValue(com, "SendMan", strSendMan);
                            Db.SetParameterValue(com, "MailSize", iMailSize);
                            Db.SetParameterValue(com, "CcListAddress", strCcListAddress);
                            Db.SetParameterValue(com, "BcListAddress", strBcListAddress);
                            Db.SetParameterValue(com, "AttachFileNames", attachFileNames.ToString());
                            Db.SetParameterValue(com, "AttachFileNamesSize", attachFileNamesSize.ToString());
                            Db.SetParameterValue(com, "AttachFileNamesContentType", attachFileNamesContentType.ToString());
                            Db.SetParameterValue(com, "AllAttachFiles", strAttachFilesPath.ToString());
                            Db.SetParameterValue(com, "UniqueId", strUnique);
                            Db.ExecuteNonQuery(com);
                            // The message is marked for deletion only after its row has been
                            // saved. A message whose save threw is not marked, and the UID check
                            // keeps already saved messages from being stored twice.
                            if (par.DelFromServer)
                            {
                                m.MarkForDeletion();
                            }
                            iMailCount += 1;
                        }                        
                    }
                    catch (Exception ex)
                    {
                        // Each failure text is appended after an HTML line break; the summary
                        // below puts the counts in front of this list.
                        ErrMsg += "<br>" + ex.Message;
                        isError = true;
                        iErrorMailCount += 1;
                    }
                }

                if (isError)
                {
                    // Partial failure gives -1, which ExecuteEmailTask records as finished but
                    // still counts as an error. -2 is kept for failures of the whole run.
                    ErrCode = -1;
                    // The count covers saved and failed messages but not those skipped as already
                    // stored. For example, 5 saved and 2 failed are reported as 7 received, 2 with
                    // errors.
                    ErrMsg = "接收邮件" + (iMailCount + iErrorMailCount) + "封,其中" + iErrorMailCount + "有错误发生,错误消息如下:<br>" + ErrMsg;                    
                }
                else
                {
                    ErrMsg = "接收邮件" + iMailCount + "封，没有错误发生!";
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-message loop, such as connection, login, config or
                // directory failures, replace any message built so far.
                ErrMsg = "收邮件发生错误" + ex.Message;
                ErrCode = -2;
            }
            finally
            {
                // Disconnect runs on every path, including the early return for a missing
                // directory.
                mail.Disconnect();
                mail = null;
            }
        }
        /// <summary>
        /// 执行邮件发送操作
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="par">邮件参数</param>
        /// <param name="ErrMsg">错误信息</param>
        /// <param name="ErrCode">错误代号</param>
        private void SendEmail(Database db, MailSendParameter par, ref string ErrMsg, out int ErrCode)
        {
            // The send is assumed to succeed and the success message is written up front; the
            // catch below overwrites both values on failure.
            ErrCode = 0;
            ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件成功。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject);
            // WebVirDir is normalized to end with a slash, so "crm" becomes "crm/" and a blank
            // value becomes "/". WebAppDir defaults to a backslash so the later Path.Combine calls
            // have a base.
            par.WebVirDir = string.IsNullOrWhiteSpace(par.WebVirDir) ? "/" : (Regex.IsMatch(par.WebVirDir, @"/$") ? par.WebVirDir : par.WebVirDir + "/");
            par.WebAppDir = string.IsNullOrWhiteSpace(par.WebAppDir) ? "\\" : par.WebAppDir;
            // Connect is called before the try, so a connection failure is not caught here. It
            // propagates to ExecuteEmailTask, whose catch records it as error -2.
            SMTP_Client mail = new SMTP_Client(par.IsHelo);
            mail.Connect(par.SMTPServer, par.Port, par.EnabledSL);
            try
            {
                List<string> ToAddress = new List<string>();
                List<string> CcList = new List<string>();
                List<string> BcList = new List<string>();
                if (!string.IsNullOrWhiteSpace(par.ToAddress))
                {
                    // Each list is split on ';' and blank entries are dropped, so "a@x; ;b@x;"
                    // gives a@x and b@x. Entries are not trimmed, so "a@x; b@x" keeps the space
                    // before b@x.
                    ToAddress = par.ToAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.CcListAddress))
                {
                    CcList = par.CcListAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.BcListAddress))
                {
                    BcList = par.BcListAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(str => !string.IsNullOrWhiteSpace(str)).ToList();
                }
                if (!string.IsNullOrWhiteSpace(par.CoObjectMailAddress))
                {
                    // Addresses from CoObjectMailAddress are added as further To recipients.
                    ToAddress.AddRange(par.CoObjectMailAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(str => !string.IsNullOrWhiteSpace(str)).ToList());
                }

                // With no To address, the first Cc address, or failing that the first Bcc address,
                // is copied into To so the message has a primary recipient. It also stays in its
                // original list.
                if (ToAddress.Count == 0 && CcList.Count > 0)
                {
                    ToAddress.Add(CcList[0]);
                }
                if (ToAddress.Count == 0 && BcList.Count > 0)
                {
                    ToAddress.Add(BcList[0]);
                }
                if (ToAddress.Count == 0)
                {
                    // An empty recipient set is raised as an exception, so the catch reports error
                    // -2 with this text.
                    throw new Exception("没有指定邮件的接收者。");
                }

                Mail_Message mailMessage = new Mail_Message();
                mailMessage.Subject = par.Subject;
                mailMessage.MimeVersion = "1.0";
                // A new Message-ID and the current local time are set on every send.
                mailMessage.MessageID = MIME_Utils.CreateMessageID();
                mailMessage.Date = DateTime.Now;
                mailMessage.From = new Mail_t_MailboxList();
                mailMessage.From.Add(new Mail_t_Mailbox(par.EmployeeName, par.EmailAddress));
                mailMessage.To = new Mail_t_AddressList();
                foreach (string m in ToAddress)
                {
                    // Recipients are added as bare mailboxes with no display name.
                    mailMessage.To.Add(new Mail_t_Mailbox(null, m));
                }

                if (CcList.Count > 0)
                {
                    mailMessage.Cc = new Mail_t_AddressList();
                    foreach (string m in CcList)
                    {
                        mailMessage.Cc.Add(new Mail_t_Mailbox(null, m));
                    }
                }

                if (BcList.Count > 0)
                {
                    mailMessage.Bcc = new Mail_t_AddressList();
                    foreach (string m in BcList)
                    {
                        mailMessage.Bcc.Add(new Mail_t_Mailbox(null, m));
                    }
                }

                // All parts go into one multipart/mixed body whose boundary is a GUID with dots in
                // place of hyphens.
                MIME_b_MultipartMixed mixed = new MIME_b_MultipartMixed(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed) { Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.') });
                mailMessage.Body = mixed;

                //提取富文本中的图片
                Regex regImg = new Regex(ImageReg);
                // Each distinct src value found by the image pattern is collected once, so an
                // image used several times in the HTML is embedded only once.
                Match matchImg = regImg.Match(par.Content);
                if (matchImg.Success)
                {
                    List<string> imgs = new List<string>();
                    while (matchImg.Success)
                    {
                        if (imgs.IndexOf(matchImg.Groups["src"].Value) == -1)
                        {
                            imgs.Add(matchImg.Groups["src"].Value);
                        }
                        matchImg = matchImg.NextMatch();
                    }
                    RegexOptions options = RegexOptions.Multiline | RegexOptions.IgnoreCase;
                    string localImgPath;
                    foreach (string imgPath in imgs)
                    {
                        string p = imgPath.ToLower();
                        localImgPath = string.Empty;
                        if (!p.StartsWith("http://"))
                        {
                            // Relative prefixes are rewritten to "~/" and then every "~/" is
                            // removed, leaving a path relative to the application root.
                            p = Regex.Replace(p, @"\b(..\/)+\b", "~/", options);
                            p = Regex.Replace(p, @"~/", "", options);
                            localImgPath = System.IO.Path.Combine(par.WebAppDir, p.Replace("/", "\\"));
                            // The image is embedded only when the file exists and its full path
                            // lies inside WebAppDir. The separator appended to the root means that
                            // a root of C:\app does not also admit C:\app2.
                            if (localImgPath != string.Empty && System.IO.File.Exists(localImgPath) && System.IO.Path.GetFullPath(localImgPath.Replace('\\', System.IO.Path.DirectorySeparatorChar)).StartsWith(System.IO.Path.GetFullPath(par.WebAppDir.Replace('\\', System.IO.Path.DirectorySeparatorChar)).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                            {
                                MIME_Entity entImg = new MIME_Entity();
                                entImg.ContentDisposition = new MIME_h_ContentDisposition(MIME_DispositionTypes.Inline);
                                // The Content-ID is a hyphen-free GUID with a fixed domain part,
                                // unique for each embedded image.
                                entImg.ContentID = Guid.NewGuid().ToString().Replace("-", "") + "@zalvoliowy";

                                MIME_b_Image img = new MIME_b_Image(MIME_Utils.GetMimeType(localImgPath));
                                entImg.Body = img;
                                img.SetDataFromFile(localImgPath, MIME_TransferEncodings.Base64);
                                mixed.BodyParts.Add(entImg);
                                // The body is rewritten using the original src, not the lowercased
                                // copy, so the replace matches the HTML. The cid: reference uses
                                // the bare ID, and only after that is the header value wrapped in
                                // angle brackets.
                                par.Content = par.Content.Replace(imgPath, "cid:" + entImg.ContentID);
                                entImg.ContentID = string.Format("<{0}>", entImg.ContentID);
                            }
                        }
                    }
                }
                //添加正文
                MIME_Entity entityText = new MIME_Entity();
                MIME_b_Text body_text = new MIME_b_Text(MIME_MediaTypes.Text.html);
                entityText.Body = body_text;
                // The HTML body is encoded as quoted-printable UTF-8 and added after any inline
                // images.
                body_text.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, par.Content);
                mixed.BodyParts.Add(entityText);
                // For ordinary mail, attachments come from upload records tied to this EmailID.
                // For IsCoMail sends, the AttachFiles paths passed in are used instead.
                if (!par.IsCoMail)
                {
                    //添加邮件中所包含的附件
                    DbCommand fileCommand = db.GetSqlStringCommand("select FilePath,fileName from CRM_UploadFile where Coobject='OutEmail' and CoObjectTypeID=@CoObjectTypeID");
                    db.AddInParameter(fileCommand, "CoObjectTypeID", DbType.String, par.EmailID.ToString());
                    string path;
                    using (IDataReader reader = db.ExecuteReader(fileCommand))
                    while (reader.Read())
                    {//遍历附件，并尝试添加进邮件中
                        path = reader["FilePath"].ToString();
                        if (!string.IsNullOrWhiteSpace(path))
                        {
                            path = path.Replace("/", "\\");
                            // A leading backslash is removed because Path.Combine returns a rooted
                            // second path unchanged and would ignore WebAppDir. For example,
                            // "/upload/a.doc" becomes upload\a.doc under WebAppDir.
                            if (path.StartsWith("\\"))
                            {
                                path = path.Substring(1);
                            }
                            path = System.IO.Path.Combine(par.WebAppDir, path);
                            // Files missing on disk are skipped without error, and the mail is
                            // still sent without them.
                            if (System.IO.File.Exists(path))
                            {
                                // The stored fileName is used as the display name when present;
                                // otherwise the name on disk is used.
                                string displayName = reader["fileName"] == DBNull.Value ? (new FileInfo(path)).Name : reader["fileName"].ToString();
                                mixed.BodyParts.Add(MIME_Message.CreateAttachment(new FileStream(path, FileMode.Open), displayName));
                            }
                        }
                    }
                }
                else if (par.AttachFiles.Length > 0)
                {
                    string path;
                    //添加邮件中所包含的附件
                    foreach (string p in par.AttachFiles)
                    {
                        if (!string.IsNullOrWhiteSpace(p))
                        {
                            // A leading ~ is trimmed, so "~/files/a.pdf" resolves to files\a.pdf
                            // under WebAppDir.
                            path = p.TrimStart('~').Replace("/", "\\");
                            if (path.StartsWith("\\"))
                            {
                                path = path.Substring(1);
                            }
                            path = System.IO.Path.Combine(par.WebAppDir, path);
                            if (System.IO.File.Exists(path))
                            {
                                mixed.BodyParts.Add(MIME_Message.CreateAttachment(path));
                            }
                        }
                    }
                }
                MemoryStream ms = new MemoryStream();
                // Bcc is cleared before serialization so no Bcc header reaches recipients. The Bcc
                // addresses still become envelope recipients from BcList below.
                mailMessage.Bcc = null;
                // Headers use Q encoded-words in UTF-8. The stream is rewound so SendMessage reads
                // it from the start.
                mailMessage.ToStream(ms, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8), Encoding.UTF8);
                ms.Position = 0;
                mail.EhloHelo(par.SMTPServer);
                // STARTTLS is issued only when the connection is not already secure and the server
                // advertised it after EHLO/HELO. It comes before Auth so the credentials are sent
                // on the upgraded connection.
                if (!mail.IsSecureConnection && mail.EsmtpFeatures != null && mail.EsmtpFeatures.Any(f => string.Equals(f, "STARTTLS", StringComparison.OrdinalIgnoreCase)))
                {
                    mail.StartTLS();
                }

                if (par.Authenticate)
                {
                    // The client picks the strongest authentication method the server offers for
                    // these credentials.
                    mail.Auth(mail.AuthGetStrongestMethod(par.AuthUuserName, par.AuthPwd));
                }

                // The serialized length is passed with MAIL FROM as the message size.
                mail.MailFrom(mailMessage.From[0].Address, ms.Length);
                foreach (Mail_t_Address a in mailMessage.To)
                {
                    mail.RcptTo(((Mail_t_Mailbox)a).Address);
                }
                if (mailMessage.Cc != null)
                {
                    foreach (Mail_t_Address a in mailMessage.Cc)
                    {
                        mail.RcptTo(((Mail_t_Mailbox)a).Address);
                    }
                }
                // Envelope recipients are added in order: To, then Cc, then the Bcc addresses kept
                // in BcList.
                foreach (string m in BcList)
                {
                    mail.RcptTo(m);
                }
                mail.SendMessage(ms);
            }
            catch (Exception ex)
            {
                // On failure, both the code and the message are replaced, and the text names the
                // mailbox, the subject and the exception.
                ErrMsg = string.Format("【{0}】邮箱发送【{1}】邮件失败:{2}。", par.EmailAddress, string.IsNullOrWhiteSpace(par.Subject) ? "空主题" : par.Subject, ex.Message);
                ErrCode = -2;
            }
            finally
            {
                // Disconnect runs after the send or the failure; it is reached only if Connect
                // above succeeded.
                mail.Disconnect();
            }
        }
        /// <summary>
        /// 执行邮件类型的任务
        /// </summary>
        /// <param name="Db">数据库操作对象</param>
        /// <param name="TaskID">任务ID</param>
        private void ExecuteEmailTask(Database Db, int TaskID, DbCommand TaskResultCommand, DbCommand TaskDetailCommand, DbCommand ModifyTaskCommand)
        {
            // Reuses the prepared detail command with this TaskID; only the first row of the first
            // table is used.
            Db.SetParameterValue(TaskDetailCommand, "TaskID", TaskID);
            DataSet TaskSetDs = Db.ExecuteDataSet(TaskDetailCommand);
            if (Db != null && TaskSetDs.Tables.Count > 0 && TaskSetDs.Tables[0].Rows.Count > 0)
            {
                DataRow row = TaskSetDs.Tables[0].Rows[0];
                int Status;//执行状态
                // ExecuteAction selects the handler. If no detail row is found, the else branch at
                // the end is taken instead.
                int taskAction = Convert.ToInt32(row["ExecuteAction"]);
                int ErrCode = 0;
                int EmailID = 0;
                string ErrMsg = "";

                try
                {
                    switch (taskAction)
                    {
                        case (int)ZalvoLio.Frame.BehindTask.BehindTaskType.ReceiveMail://收邮件
                            {
                                // Building the parameter object reads typed columns. A null or
                                // malformed value throws, and the catch below handles it as error
                                // -2.
                                MailReceiveParameter mailPar = new MailReceiveParameter(row);
                                GetEmail(Db, mailPar, ref ErrMsg, out ErrCode);
                                break;
                            }
                        case (int)ZalvoLio.Frame.BehindTask.BehindTaskType.MailSendTask:// 发送计划任务
                        case (int)ZalvoLio.Frame.BehindTask.BehindTaskType.MailSendFire:// 发送立即邮件
                            {
                                // The second argument is true only when taskAction equals 3.
                                MailSendParameter sendPar = new MailSendParameter(row, taskAction == 3);
                                EmailID = sendPar.EmailID;
                                SendEmail(Db, sendPar, ref ErrMsg, out ErrCode);
                                break;
                            }
                        default:
                            // Actions without a case return here before any status or result is
                            // written, so such a task is left unchanged.
                            return;//如果不是收发邮件与发送关怀邮件则跳出
                    }
                    // Status 2 marks the task finished, including a receive run that returned -1
                    // for some failed messages.
                    Status = 2;//任务执行结束
                }
                catch (Exception exp)
                {
                    Status = 0;
                    ErrCode = -2;//执行错误代码
                    ErrMsg = string.Format("执行任务[{0}]时发生错误：{1}", TaskID, exp.Message);
                }

                // Error -2 returned by a helper, not only a thrown exception, also sets status 0.
                if (ErrCode == -2)
                {//当前任务执行不成功时
                    Status = 0;//则修改当前的任务状态为失败并马上发送邮件通知
                }
                //处理并完成任务
                Db.SetParameterValue(ModifyTaskCommand, "TaskID", TaskID);
                Db.SetParameterValue(ModifyTaskCommand, "Status", Status);
                // Flag 0 is passed only for full success; both -1 and -2 pass 1 to the status
                // procedure.
                if (ErrCode == 0)
                {
                    Db.SetParameterValue(ModifyTaskCommand, "Flag", 0);//错误计数次数加0
                }
                else
                {
                    Db.SetParameterValue(ModifyTaskCommand, "Flag", 1);//错误计数次数加1
                }
                Db.ExecuteNonQuery(ModifyTaskCommand);

                //保存错误信息
                Db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                Db.SetParameterValue(TaskResultCommand, "ErrCode", ErrCode);
                // Receive results carry ObjectID 0. Send results carry the EmailID, which stays 0
                // if building the send parameters failed.
                if (taskAction == (int)ZalvoLio.Frame.BehindTask.BehindTaskType.ReceiveMail)
                {
                    Db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                }
                else
                {
                    Db.SetParameterValue(TaskResultCommand, "ObjectID", EmailID);
                }
                Db.SetParameterValue(TaskResultCommand, "ErrMsg", ErrMsg);
                Db.ExecuteNonQuery(TaskResultCommand);
            }
            else
            {
                // Without a detail row, the task's ErrCount is set to 3. The reset in Execute only
                // touches tasks with ErrCount below 3, so this task is not reset there again.
                DbCommand errCountCommand = Db.GetSqlStringCommand("update CRM_DispatchTask set ErrCount=3 where TaskID=@TaskID");
                Db.AddInParameter(errCountCommand, "TaskID", DbType.Int32, TaskID);
                Db.ExecuteNonQuery(errCountCommand);
                Db.SetParameterValue(TaskResultCommand, "TaskID", TaskID);
                Db.SetParameterValue(TaskResultCommand, "ErrCode", -2);
                Db.SetParameterValue(TaskResultCommand, "ObjectID", 0);
                Db.SetParameterValue(TaskResultCommand, "ErrMsg", "指定的任务明细不存在！");
                Db.ExecuteNonQuery(TaskResultCommand);
            }
        }
        /// <summary>
        /// 具体的Job执行方法
        /// </summary>
        /// <param name="context"></param>
        public override void Execute(IJobExecutionContext context)
        {
            // If CheckTriggerData returns null, the run ends without logging or any database work.
            CRMContext cc = CheckTriggerData(context);
            if (cc == null)
            {
                return;
            }

            CrmLogger.Write(string.Format("{0}CRM检查邮件任务开始执行", cc.Job));

            // A new SQL Server database object is created for each run from the connection string
            // in the context.
            Database Db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(cc.DbConnectionStr);
            try
            {
                // Tasks left in status 1 are set back to status 0 before new tasks are fetched.
                // Tasks with ErrCount of 3 or more, or with ExecuteAction 4, are left alone.
                Db.ExecuteNonQuery(CommandType.Text, "update CRM_DispatchTask set Status=0 where Status=1 and ErrCount<3 and ExecuteAction <>4");//重置这些任务的状态
                // The commands are prepared once per run with empty per-task parameters.
                // ExecuteEmailTask sets TaskID and the other values for each task, so the same
                // command objects are reused across all tasks.
                DbCommand getTaskCommand = Db.GetStoredProcCommand("spCRM_getTask");//查询指定的任务存储过程
                Db.AddInParameter(getTaskCommand, "TaskType", DbType.Int32, (int)ZalvoLio.Frame.BehindTask.BehindTaskTypeClass.CommonTaskType);
                Db.AddInParameter(getTaskCommand, "isAutoSync", DbType.Boolean, false);
                DbCommand TaskResultCommand = Db.GetStoredProcCommand("spCRM_SaveTaskErrMsg");//记录任务执行结果着存储过程
                Db.AddInParameter(TaskResultCommand, "TaskID", DbType.Int32);
                Db.AddInParameter(TaskResultCommand, "ErrCode", DbType.Int32);
                Db.AddInParameter(TaskResultCommand, "ObjectID", DbType.Int32);
                Db.AddInParameter(TaskResultCommand, "ErrMsg", DbType.String);
                DbCommand TaskDetailCommand = Db.GetStoredProcCommand("spCRM_getTaskDetail");//查询任务详细的存储过程
                Db.AddInParameter(TaskDetailCommand, "TaskID", DbType.Int32);
                DbCommand ModifyTaskCommand = Db.GetStoredProcCommand("spCRM_updateTaskStatus");//更改任务状态的存储过程
                Db.AddInParameter(ModifyTaskCommand, "TaskID", DbType.Int32);
                Db.AddInParameter(ModifyTaskCommand, "Status", DbType.Int32);
                Db.AddInParameter(ModifyTaskCommand, "Flag", DbType.Int32);

                DataSet ds = Db.ExecuteDataSet(getTaskCommand);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Rows are processed in the order returned. An exception thrown outside
                    // ExecuteEmailTask's own try, such as a failed status update, ends the loop
                    // and is logged below.
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        switch ((ZalvoLio.Frame.BehindTask.BehindTaskType)Convert.ToInt32(r["ExecuteAction"]))
                        {
                            case ZalvoLio.Frame.BehindTask.BehindTaskType.ReceiveMail://收邮件
                            case ZalvoLio.Frame.BehindTask.BehindTaskType.MailSendTask://发送计划邮件
                            case ZalvoLio.Frame.BehindTask.BehindTaskType.MailSendFire://发送立即邮件
                            case ZalvoLio.Frame.BehindTask.BehindTaskType.SmsSendTask://发送关怀短信
                                {
                                    // The task id from the list row is what ExecuteEmailTask uses
                                    // to load the full detail row.
                                    ExecuteEmailTask(Db, Convert.ToInt32(r["TaskId"]), TaskResultCommand, TaskDetailCommand, ModifyTaskCommand);//执行邮件发送或接收
                                    break;
                                }
                        }
                    }
                }

                CrmLogger.Write(string.Format("{0}CRM检查邮件任务执行完成", cc.Job));
            }
            catch (Exception exp)
            {
                // Errors are only logged here and are not rethrown to the scheduler.
                CrmLogger.Write(string.Format("{0}CRM检查邮件任务发生错误：" + exp.Message, cc.Job));
            }
        }
    }

    /// <summary>
    /// 接收邮件的参数
    /// </summary>
    public struct MailReceiveParameter
    {
        /// <summary>
        /// Pop3地址
        /// </summary>
        public string Pop3Server;
        /// <summary>
        /// 端口
        /// </summary>
        public int Port;
        /// <summary>
        /// 是否启用SSL
        /// </summary>
        public bool EnabledSL;
        /// <summary>
        /// 邮件地址
        /// </summary>
        public string EmailAddress;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName;
        /// <summary>
        /// 密码
        /// </summary>
        public string Pswd;        
        /// <summary>
        /// 邮件帐号ID
        /// </summary>
        public int MailAccountID;
        /// <summary>
        /// 用户类型ID
        /// </summary>
        public string EmployeeTypeId;
        /// <summary>
        /// 是否删除服务器上的邮件
        /// </summary>
        public bool DelFromServer;
        /// <summary>
        /// 物理路径
        /// </summary>
        public string AttachPath;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row">DataRow级别数据</param>
        public MailReceiveParameter(DataRow row)
        {
            // Copies one task detail row into the receive settings. Convert.ToInt32 and
            // Convert.ToBoolean throw on DBNull, so a null Port, EnabledPOP3SL, AccountID or
            // IsDelUploadFile makes construction fail. The string fields use ToString and become
            // empty for DBNull.
            this.Pop3Server = row["Pop3Server"].ToString();
            this.Port = Convert.ToInt32(row["Port"]);
            this.EnabledSL = Convert.ToBoolean(row["EnabledPOP3SL"]);
            this.EmailAddress = row["EmailAddress"].ToString();
            this.UserName = row["UserName"].ToString();
            this.Pswd = row["Pswd"].ToString();
            this.MailAccountID = Convert.ToInt32(row["AccountID"]);
            this.EmployeeTypeId = row["EmployeeTypeID"].ToString();
            // DelFromServer is read from the IsDelUploadFile column.
            this.DelFromServer = Convert.ToBoolean(row["IsDelUploadFile"]);
            // AttachPath is stored exactly as read; GetEmail adds a trailing separator when
            // needed.
            this.AttachPath = row["AttachPath"].ToString();
        }
    }
}
