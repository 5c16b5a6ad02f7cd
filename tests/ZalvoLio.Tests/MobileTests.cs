/*
 * Checks the mobile data map and the WeChat app callback without a database. The map tests load
 * internal builders and MapConverter by name from the assembly that holds CmdHelper. They give
 * them an Enterprise Library SqlDatabase that is used only to create commands, then check the SQL
 * text, the parameter types and how rows become entities. The callback tests build one app from
 * the shared token, AES key and corp id. ReceivedText encrypts a sample message with that app's
 * own crypt object, so LoadFromXml can verify and decrypt it. The reply is then checked with the
 * library's static signature and AES routines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Xunit;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using MobileDataType = ZalvoLio.Mobile.Model.DataType;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The mobile map (007): the SQL it builds from an entity's field map, the commands and
    /// parameters it makes of a client's request, and how rows come back as entities; the WeChat
    /// app callback (017 for 025's base controller): signature check, decryption of a received
    /// text message and the encrypted passive reply.
    /// </summary>
    public class MobileTests
    {
        /// <summary>
        /// App and the static checks on the reply both use this token, key and corp id. The reply
        /// can only be verified and decrypted because both sides hold the same three values.
        /// </summary>
        private const string Token = "QDG6eK";
        private const string AesKey = "jWaGi1cf9iCvKQrPAlJpGcgo8JC8bnEo3jzmA2v6E8H";
        private const string CorpId = "wx5823bf96d3bd56c7";

        /// <summary>
        /// Answers every token and ticket request with null. The facts here use only message
        /// encryption and signatures.
        /// </summary>
        private class NoTokenReader : IWeiXinAccessTokenReader
        {
            public string GetWeiXinAccessToken(string Key) { return null; }
            public string GetJsapiTicket(string Key) { return null; }
        }

        /// <summary>
        /// Each call makes a new app from the shared constants, so a validation parameter changed
        /// in one test does not reach another.
        /// </summary>
        private static WeiXinApp App()
        {
            return new WeiXinApp(new WeiXinAppInfo
            {
                WeiXinAppToken = Token, WeiXinAppEncodingAESKey = AesKey, WeiXinCorID = CorpId,
                WeiXinAppSecret = "s", WeiXinAccessTokenReader = new NoTokenReader()
            });
        }

        /// <summary>
        /// Returns the CDATA text of the first element with the given name. A failed Regex match
        /// gives an empty group value, so a missing element yields an empty string, not an
        /// exception.
        /// </summary>
        private static string Tag(string xml, string name)
        {
            return Regex.Match(xml, "<" + name + @"><!\[CDATA\[(.*?)\]\]></" + name + ">").Groups[1].Value;
        }

        /// <summary>The callback body WeChat posts for a member's text message, and its URL parameters.</summary>
        private static string ReceivedText(WeiXinApp app, out WeiXinAuthorizeValidateParam urlParam)
        {
            // The timestamp and nonce given to EncryptMsg are the same two strings put into
            // urlParam. The signature is computed over token, timestamp, nonce and ciphertext, so
            // all of them must agree when LoadFromXml checks it.
            string plain = "<xml><ToUserName><![CDATA[" + CorpId + "]]></ToUserName><FromUserName><![CDATA[zhangsan]]></FromUserName>"
                + "<CreateTime>1409659813</CreateTime><MsgType><![CDATA[text]]></MsgType><Content><![CDATA[你好]]></Content>"
                + "<MsgId>4561255354251345929</MsgId><AgentID>2</AgentID></xml>";
            string envelope = null;
            // EncryptMsg returns 0 on success. The envelope it fills carries the Encrypt and
            // MsgSignature elements that are lifted out next.
            Assert.Equal(0, app.WXBizMsgCrypt.EncryptMsg(plain, "1409659813", "1372623149", ref envelope));
            // The signature travels beside the body in the URL parameters, not inside the posted
            // XML.
            urlParam = new WeiXinAuthorizeValidateParam { Signature = Tag(envelope, "MsgSignature"), Timestamp = "1409659813", Nonce = "1372623149" };
            // Only the ciphertext is wrapped into the posted body shape; ToUserName and AgentID
            // stay in clear.
            return "<xml><ToUserName><![CDATA[" + CorpId + "]]></ToUserName><Encrypt><![CDATA[" + Tag(envelope, "Encrypt") + "]]></Encrypt><AgentID><![CDATA[2]]></AgentID></xml>";
        }

        [Fact]
        public void A_received_text_message_is_decrypted_and_typed_and_the_reply_goes_back_encrypted()
        {
            WeiXinApp app = App();
            WeiXinAuthorizeValidateParam urlParam;
            WeiXinAppCallBackInfo info = WeiXinAppMessageManager.LoadFromXml(ReceivedText(app, out urlParam), app, urlParam);

            Assert.Equal("text", info.MsgType);
            Assert.Null(info.EventName);
            Assert.Equal("zhangsan", info.MessageKey);   // no EventKey: the sender
            Assert.Equal("2", info.AgentID);
            // MessageXml holds the decrypted plain XML, which deserializes straight into the typed
            // text message.
            var text = WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedTextMessage>(info.MessageXml);
            Assert.Equal("你好", text.Content);

            // The reply reuses the callback's timestamp and nonce. The check below can therefore
            // recompute the signature from the shared token and the reply's ciphertext; 0 means it
            // matches.
            string reply = WeiXinAppMessageManager.SendPassivityMessage(app, urlParam,
                new WeiXinPassivityTextMessage { ToUserName = "zhangsan", FromUserName = CorpId, Content = "收到" });
            Assert.Equal(0, Tencent.WXBizMsgCrypt.VerifySignature(Token, urlParam.Timestamp, urlParam.Nonce, Tag(reply, "Encrypt"), Tag(reply, "MsgSignature")));
            // Decrypting with the same AES key and corp id yields the plain reply XML built from
            // the passive message.
            string replyXml = Tencent.Cryptography.AES_decrypt(Tag(reply, "Encrypt"), AesKey, CorpId);
            Assert.StartsWith("<xml>", replyXml);
            // Content and MsgType are matched without CDATA wrappers, so these asserts depend on
            // the reply serializer writing plain element text.
            Assert.Contains("<Content>收到</Content>", replyXml);
            Assert.Contains("<MsgType>text</MsgType>", replyXml);
        }

        [Fact]
        public void A_callback_with_a_wrong_signature_is_refused_before_decryption()
        {
            WeiXinApp app = App();
            WeiXinAuthorizeValidateParam urlParam;
            string body = ReceivedText(app, out urlParam);
            // Only the signature changes; the body and ciphertext stay valid, so the refusal can
            // come only from the signature check.
            urlParam.Signature = "0000000000000000000000000000000000000000";

            // Assert.Throws matches the exact type, so LoadFromXml must throw a plain Exception
            // and not a subclass.
            Assert.Throws<Exception>(() => WeiXinAppMessageManager.LoadFromXml(body, app, urlParam));
        }

        /// <summary>
        /// Finds the builder class by its name in the map assembly and creates it with its
        /// parameterless constructor. It then invokes Get with the entity type, the database and a
        /// null third argument. An exception thrown inside Get arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        private static DbCommand Build(string builder, Type entity)
        {
            Type t = typeof(CmdHelper).Assembly.GetType("ZalvoLio.Mobile.Map." + builder, true);
            object cmd = Activator.CreateInstance(t);
            var db = new SqlDatabase("Server=127.0.0.1;Database=crm;User Id=sa;Password=x");
            return (DbCommand)t.GetMethod("Get").Invoke(cmd, new object[] { entity, db, null });
        }

        [Fact]
        public void The_map_builds_delete_and_select_sql_from_the_entity_fields()
        {
            // User (103): table CRM_Employee, key field Id.
            DbCommand delete = Build("CmdDelete", typeof(User));
            // The delete text keeps a leading and a trailing space, so this comparison is exact
            // down to those spaces.
            Assert.Equal(" DELETE FROM CRM_Employee WHERE Id=@Id ", delete.CommandText);
            Assert.Equal(1, delete.Parameters.Count);
            // The key parameter is String because User's Id property is text, even where the
            // column itself holds an int.
            Assert.Equal(DbType.String, delete.Parameters["@Id"].DbType);
            // SourceColumn ties the parameter to the Id field, so a row-based update can take the
            // value from the matching column.
            Assert.Equal("Id", delete.Parameters["@Id"].SourceColumn);

            DbCommand select = Build("CmdSelectSelf", typeof(User));
            // Unlike the delete, the select text has no surrounding spaces.
            Assert.Equal("SELECT * FROM CRM_Employee WHERE Id=@Id", select.CommandText);
            Assert.Equal(1, select.Parameters.Count);
            Assert.Equal(DbType.String, select.Parameters["@Id"].DbType);

            // A FetchSelf request without text: the client's key value fills the key parameter.
            var db = new SqlDatabase("Server=127.0.0.1;Database=crm;User Id=sa;Password=x");
            // With no command text, the table and key come from the entity's map. The client's @Id
            // value of "12" is copied onto the key parameter.
            DbCommand own = CmdConvert.ToSelectSelfCommand(db, null, null, null, new List<DbParam> { CmdHelper.CreateParam("@Id", "12") }, typeof(User), null);
            Assert.Equal("SELECT * FROM CRM_Employee WHERE Id=@Id", own.CommandText);
            Assert.Equal(1, own.Parameters.Count);
            Assert.Equal("12", own.Parameters["@Id"].Value);
        }

        [Fact]
        public void A_client_command_becomes_a_procedure_call_with_typed_parameters()
        {
            var db = new SqlDatabase("Server=127.0.0.1;Database=crm;User Id=sa;Password=x");
            var parameters = new List<DbParam>
            {
                CmdHelper.CreateParam("@Keywords", null),
                CmdHelper.CreateParam("@PageIndex", 2, MobileDataType.Int32),
                CmdHelper.CreateParam("@TotalCount", 99, MobileDataType.Int32, ParamDirection.Output),
                CmdHelper.CreateParam("@ErrMsg", null, MobileDataType.String, ParamDirection.Output, 200),
            };
            Assert.Equal(DBNull.Value, parameters[0].Value);   // a null input is sent as NULL
            Assert.Null(parameters[2].Value);                  // an output takes no value
            Assert.Equal(0, parameters[2].Size);               // only string outputs get a size
            Assert.Equal(200, parameters[3].Size);

            // The mobile CmdType.StoredProcedure turns into ADO.NET's CommandType.StoredProcedure,
            // and the procedure name becomes the command text. Each mobile data type maps to a
            // DbType, and each direction carries over.
            DbCommand cmd = CmdConvert.ToSelectCommand(db, null, null, CmdType.StoredProcedure, "spCRM_EmployeeList", parameters);
            Assert.Equal(CommandType.StoredProcedure, cmd.CommandType);
            Assert.Equal("spCRM_EmployeeList", cmd.CommandText);
            Assert.Equal(DbType.Int32, cmd.Parameters["@PageIndex"].DbType);
            Assert.Equal(ParameterDirection.Output, cmd.Parameters["@TotalCount"].Direction);
        }

        [Fact]
        public void Page_queries_go_through_cp_PageData_with_the_sql_as_a_parameter()
        {
            // Builds a wrapper, not a command. The query text and paging arguments are sent to
            // cp_PageData as its parameters.
            CmdWrapper w = CmdHelper.CommandProcByPage<User>("SELECT * FROM CRM_Employee", 3, 20, "Id", "Name", true);
            Assert.Equal("cp_PageData", w.Text);
            Assert.Equal(CmdType.StoredProcedure, w.CmdType);
            Assert.Equal(FetchType.Fetch, w.FetchType);
            Assert.Equal(typeof(User).AssemblyQualifiedName, w.EntityType);
            // The six arguments become the parameters in call order, with their values unchanged.
            Assert.Equal(new object[] { "SELECT * FROM CRM_Employee", 3, 20, "Id", "Name", true }, w.Parameters.ConvertAll(p => p.Value).ToArray());
            // The last value keeps a Boolean type, while the others use the types shown in the
            // wrapper.
            Assert.Equal(MobileDataType.Boolean, w.Parameters[5].Type);
        }

        [Fact]
        public void Rows_come_back_as_unchanged_entities_of_the_mapped_fields()
        {
            // Id is an int column, but the entity's Id is text, so the conversion has to change
            // its type.
            var t = new DataTable();
            t.Columns.Add("Id", typeof(int));
            t.Columns.Add("Name", typeof(string));
            t.Columns.Add("Department", typeof(string));
            t.Rows.Add(12, "张三", "001");
            // A DBNull in Name must come back as a null property, as checked at the end.
            t.Rows.Add(13, DBNull.Value, "002");
            var result = new List<object>();
            // MapConverter is reached by name; its static ToList fills the list passed last
            // instead of returning one.
            Type mc = typeof(CmdHelper).Assembly.GetType("ZalvoLio.Mobile.Map.MapConverter", true);
            mc.GetMethod("ToList").Invoke(null, new object[] { t, typeof(User), null, result });

            Assert.Equal(2, result.Count);
            var u = (User)result[0];
            Assert.Equal("12", u.Id);                  // the identity key is read as text
            Assert.Equal("张三", u.Name);
            Assert.Equal("001", u.DepartmentTypeId);   // property named apart from its field
            Assert.Equal(RowState.Unchanged, u.RowState);
            Assert.Null(((User)result[1]).Name);
        }

        [Fact]
        public void A_service_row_maps_its_pass_flag_and_workflow_instance_type_to_their_own_properties()
        {
            var t = new DataTable();
            // GotoNext arrives as int 1 and WFInstanceTypeId as text, and each lands on its own
            // property.
            t.Columns.Add("GotoNext", typeof(int));
            t.Columns.Add("WFInstanceTypeId", typeof(string));
            t.Rows.Add(1, "T");
            var result = new List<object>();
            Type mc = typeof(CmdHelper).Assembly.GetType("ZalvoLio.Mobile.Map.MapConverter", true);
            mc.GetMethod("ToList").Invoke(null, new object[] { t, typeof(ZalvoLio.Mobile.Model.ServiceInfo), null, result });

            var s = (ZalvoLio.Mobile.Model.ServiceInfo)result[0];
            Assert.Equal(1, s.GotoNext);
            Assert.Equal("T", s.WFInstanceTypeId);
        }

        [Fact]
        public void A_changed_entity_becomes_a_modified_row_with_its_identity_key_as_a_number()
        {
            // RowState Modified on the entity must become DataRowState.Modified on the row.
            var changed = new FileBlock { Id = "12", FileName = "合同.docx", RowState = RowState.Modified };
            Type mc = typeof(CmdHelper).Assembly.GetType("ZalvoLio.Mobile.Map.MapConverter", true);
            // ToDataTable is static and takes the entity list and a null second argument.
            var t = (DataTable)mc.GetMethod("ToDataTable").Invoke(null, new object[] { new List<object> { changed }, null });

            Assert.Equal(1, t.Rows.Count);
            Assert.Equal(DataRowState.Modified, t.Rows[0].RowState);
            // Id "12" is stored as the int 12. Assert.Equal compares the boxed values, so a string
            // "12" would fail here.
            Assert.Equal(12, t.Rows[0]["Id"]);
            Assert.Equal("合同.docx", t.Rows[0]["FileName"]);
        }

        [Fact]
        public void A_request_naming_a_handler_the_library_does_not_hold_comes_back_as_a_failed_result()
        {
            // The type name does not resolve, yet the call returns a failed result with a message
            // instead of throwing.
            FetchResult r = new BllBuilder().ExcuteBll("ZalvoLio.Mobile.Bll.NoSuchHandler, ZalvoLio", "{}");
            Assert.False(r.IsSuccess);
            Assert.False(string.IsNullOrEmpty(r.Msg));
        }

        [Fact]
        public void Mobile_payloads_are_gzipped_to_base64_and_back_and_empty_stays_empty()
        {
            string zipped = ZalvoLio.Mobile.Bll.GzipHelper.Compress("{\"typeId\":\"00012\",\"name\":\"张三\"}");
            // Base64 decoding gives back the gzip stream, whose first byte is the gzip magic 0x1f.
            Assert.Equal(0x1f, Convert.FromBase64String(zipped)[0]);   // gzip magic
            Assert.Equal("{\"typeId\":\"00012\",\"name\":\"张三\"}", ZalvoLio.Mobile.Bll.GzipHelper.Decompress(zipped));
            // Null in and empty in both give an empty string out, in either direction.
            Assert.Equal(string.Empty, ZalvoLio.Mobile.Bll.GzipHelper.Compress(null));
            Assert.Equal(string.Empty, ZalvoLio.Mobile.Bll.GzipHelper.Decompress(""));
        }

        [Fact]
        public void IsNotNullOrEmpty_IsFalseForNullAndEmpty_TrueWithAnItem()
        {
            // 079's AddFee looks for the auditors it was handed with this check
            Assert.False(ZalvoLio.Common.Util.CollectionExt.IsNotNullOrEmpty((List<int>)null));
            Assert.False(ZalvoLio.Common.Util.CollectionExt.IsNotNullOrEmpty(new List<int>()));
            // A lazy Where result with one match also counts, so the check works on any
            // enumerable, not just lists.
            Assert.True(ZalvoLio.Common.Util.CollectionExt.IsNotNullOrEmpty(System.Linq.Enumerable.Where(new[] { 1, 2 }, x => x == 2)));
        }
    }
}
