/*
 * Builds the lookup tables that turn tag keys into record field names. Each public static method
 * creates and fills a new dictionary on every call and returns it, so callers can change the
 * result without affecting other callers or later calls. One table maps tags to TreeType values.
 * Most tables map a tag to a pair of field names, where the two strings differ for some entries,
 * such as "Style" and "StyleName". The service and product tables map a tag to a single field
 * name. The methods share no state and can be called in any order.
 */
using ZalvoLio.Model;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// The class has only static methods and no fields, so there is nothing to construct or
    /// initialize before calling it.
    /// </summary>
    public class MapHelper
    {
        /// <summary>
        /// 获取模块中TreeType对应字段
        /// </summary>
        public static IDictionary<string, TreeType> getTreeCode()
        {
            // Values here are TreeType members, not field names. Keys are compared with the
            // default ordinal, case-sensitive comparer, so "TAG_Activity_Department" and an
            // upper-case spelling would be different keys. Dictionary.Add throws ArgumentException
            // on a repeated key, so adding an existing tag again would make every call fail.
            IDictionary<string, TreeType> dict = new Dictionary<string, TreeType>();
            // The four interunit classification tags map one-to-one onto 联系人分类1 to 联系人分类4.
            dict.Add("TAG_INTERUNIT_CLASSIFICATION1", TreeType.联系人分类1);
            dict.Add("TAG_INTERUNIT_CLASSIFICATION2", TreeType.联系人分类2);
            dict.Add("TAG_INTERUNIT_CLASSIFICATION3", TreeType.联系人分类3);
            dict.Add("TAG_INTERUNIT_CLASSIFICATION4", TreeType.联系人分类4);
            // Five department tags, with and without a digit suffix, all resolve to the same 部门分类
            // value. A TreeType therefore cannot be turned back into a unique tag. For example,
            // TAG_INTERUNIT_DEPARTMENT3 and TAG_INTERUNIT_DEPARTMENT both yield 部门分类.
            dict.Add("TAG_INTERUNIT_DEPARTMENT",      TreeType.部门分类);
            dict.Add("TAG_INTERUNIT_DEPARTMENT1",     TreeType.部门分类);
            dict.Add("TAG_INTERUNIT_DEPARTMENT2",     TreeType.部门分类);
            dict.Add("TAG_INTERUNIT_DEPARTMENT3",     TreeType.部门分类);
            dict.Add("TAG_INTERUNIT_DEPARTMENT4",     TreeType.部门分类);
            // In getCustomerField the same three EXPANFIELD tags map to C6TypeID, C7TypeID and
            // C8TypeID, so what a tag means depends on which table is asked.
            dict.Add("TAG_INTERUNIT_EXPANFIELD1", TreeType.扩展属性1);
            dict.Add("TAG_INTERUNIT_EXPANFIELD2", TreeType.扩展属性2);
            dict.Add("TAG_INTERUNIT_EXPANFIELD3", TreeType.扩展属性3);
            // Keys can be plain Chinese labels as well as TAG_ constants. In getCustomerField,
            // 扩展资料20 instead maps to Field26, and in getLinkmanField to Field20.
            dict.Add("扩展资料20", TreeType.扩展信息1);
            dict.Add("扩展资料21", TreeType.扩展信息2);

            // 机会处理状态
            dict.Add("TAG_SALESTASK_STYLE", TreeType.跟单分类);
            // The sales-task department tag also resolves to 部门分类, next to TAG_SALESTASK_STYLE,
            // which resolves to 跟单分类.
            dict.Add("TAG_SALESTASK_DEPARTMENTNAME", TreeType.部门分类);

            // 日程
            dict.Add("TAG_Activity_Department", TreeType.部门分类);

            // 费用
            dict.Add("TAG_Fee_Department", TreeType.部门分类);
            // The table holds 18 entries. Eight of them resolve to 部门分类: the five interunit
            // department tags plus the sales-task, activity and fee department tags.
            return dict;
        }

        /// <summary>
        /// 获取联系人模块中对应联系人字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getLinkmanField()
        {
            // Each value is a pair. The first string sits in Key and the second in Value. Where
            // the two differ, as in ("Department", "DepartmentName") below, readers must pick the
            // side they need rather than assume they are the same.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string,string>>();
            // One of the entries whose two strings differ: the tag yields InterunitTypeID as the
            // pair's Key and InterunitName as its Value.
            dict.Add("TAG_LINKMAN_INTERUNIT_NAME", new KeyValuePair<string, string>("InterunitTypeID", "InterunitName"));
            // Most linkman entries repeat the same string on both sides, so either side of the
            // pair gives the same field name.
            dict.Add("TAG_LINKMAN_NAME", new KeyValuePair<string, string>("Name", "Name"));
            dict.Add("TAG_LINKMAN_SEX", new KeyValuePair<string, string>("Sex", "Sex"));
            dict.Add("TAG_LINKMAN_BIRTHDAY", new KeyValuePair<string, string>("BirthDay", "BirthDay"));
            dict.Add("TAG_LINKMAN_DEPARTMENT", new KeyValuePair<string, string>("Department", "DepartmentName"));
            dict.Add("TAG_LINKMAN_JOB", new KeyValuePair<string, string>("Job", "Job"));
            dict.Add("TAG_LINKMAN_OFFICEPHONE", new KeyValuePair<string, string>("OfficePhone", "OfficePhone"));
            dict.Add("TAG_LINKMAN_FAX", new KeyValuePair<string, string>("Fax", "Fax"));
            dict.Add("TAG_LINKMAN_MOBILEPHONE", new KeyValuePair<string, string>("MobilePhone", "MobilePhone"));
            dict.Add("TAG_LINKMAN_CALL", new KeyValuePair<string, string>("Call", "Call"));
            dict.Add("TAG_LINKMAN_HOMEPHONE", new KeyValuePair<string, string>("HomePhone", "HomePhone"));
            dict.Add("TAG_LINKMAN_MIMIPHONE", new KeyValuePair<string, string>("MimiPhone", "MimiPhone"));
            dict.Add("TAG_LINKMAN_OFFICEEMAIL", new KeyValuePair<string, string>("OfficeEMail", "OfficeEMail"));
            dict.Add("TAG_LINKMAN_PERSONEMAIL", new KeyValuePair<string, string>("PersonEMail", "PersonEMail"));
            dict.Add("TAG_LINKMAN_MAILADDRESS", new KeyValuePair<string, string>("MailAddress", "MailAddress"));
            dict.Add("TAG_LINKMAN_POSTALCODE", new KeyValuePair<string, string>("PostalCode", "PostalCode"));
            dict.Add("TAG_LINKMAN_ADDRESS", new KeyValuePair<string, string>("Address", "Address"));
            dict.Add("TAG_LINKMAN_DESCRIPTION", new KeyValuePair<string, string>("Description", "Description"));
            // The QQ tag maps to QQNum on both sides.
            dict.Add("TAG_LINKMAN_QQ", new KeyValuePair<string, string>("QQNum", "QQNum"));
            // Both strings are used verbatim by whatever reads them, so they must be kept exactly
            // as written here.
            dict.Add("TAG_LINKMAN_INTEREST", new KeyValuePair<string, string>("Instrist", "Instrist"));
            dict.Add("TAG_LINKMAN_HOMETOWN", new KeyValuePair<string, string>("Hometown", "Hometown"));
            // The classification tag splits into Classification1 for the Key and
            // Classification1Name for the Value, like the department entry above.
            dict.Add("TAG_LINKMAN_CLASSIFICATION1", new KeyValuePair<string, string>("Classification1", "Classification1Name"));
            // For linkmen, 扩展资料N maps straight to FieldN, for example 扩展资料11 to Field11. The Add
            // calls are not in numeric order, and that has no effect on lookups by key.
            dict.Add("扩展资料1", new KeyValuePair<string, string>("Field1", "Field1"));
            dict.Add("扩展资料11", new KeyValuePair<string, string>("Field11", "Field11"));
            dict.Add("扩展资料2", new KeyValuePair<string, string>("Field2", "Field2"));
            dict.Add("扩展资料3", new KeyValuePair<string, string>("Field3", "Field3"));
            dict.Add("扩展资料4", new KeyValuePair<string, string>("Field4", "Field4"));
            dict.Add("扩展资料5", new KeyValuePair<string, string>("Field5", "Field5"));
            dict.Add("扩展资料6", new KeyValuePair<string, string>("Field6", "Field6"));
            dict.Add("扩展资料7", new KeyValuePair<string, string>("Field7", "Field7"));
            dict.Add("扩展资料8", new KeyValuePair<string, string>("Field8", "Field8"));
            dict.Add("扩展资料9", new KeyValuePair<string, string>("Field9", "Field9"));
            dict.Add("扩展资料10", new KeyValuePair<string, string>("Field10", "Field10"));
            dict.Add("扩展资料12", new KeyValuePair<string, string>("Field12", "Field12"));
            dict.Add("扩展资料13", new KeyValuePair<string, string>("Field13", "Field13"));
            dict.Add("扩展资料14", new KeyValuePair<string, string>("Field14", "Field14"));
            dict.Add("扩展资料15", new KeyValuePair<string, string>("Field15", "Field15"));
            dict.Add("扩展资料16", new KeyValuePair<string, string>("Field16", "Field16"));
            dict.Add("扩展资料17", new KeyValuePair<string, string>("Field17", "Field17"));
            dict.Add("扩展资料18", new KeyValuePair<string, string>("Field18", "Field18"));
            dict.Add("扩展资料19", new KeyValuePair<string, string>("Field19", "Field19"));
            // 扩展资料20 is the highest extension key in this table, mapping to Field20. The same key
            // maps to Field26 for customers and to 扩展信息1 in getTreeCode.
            dict.Add("扩展资料20", new KeyValuePair<string, string>("Field20", "Field20"));
            // The inactive flag and the five holiday fields follow, each with the same string on
            // both sides.
            dict.Add("TAG_LINKMAN_INACTIVE", new KeyValuePair<string, string>("Inactive", "Inactive"));
            dict.Add("TAG_LINKMAN_HOLIDAY1", new KeyValuePair<string, string>("Holiday1", "Holiday1"));
            dict.Add("TAG_LINKMAN_HOLIDAY2", new KeyValuePair<string, string>("Holiday2", "Holiday2"));
            dict.Add("TAG_LINKMAN_HOLIDAY3", new KeyValuePair<string, string>("Holiday3", "Holiday3"));
            dict.Add("TAG_LINKMAN_HOLIDAY4", new KeyValuePair<string, string>("Holiday4", "Holiday4"));
            dict.Add("TAG_LINKMAN_HOLIDAY5", new KeyValuePair<string, string>("Holiday5", "Holiday5"));
            // The caller receives the concrete Dictionary typed as IDictionary, fresh for this
            // call.
            return dict;
        }

        /// <summary>
        /// 获取客户模块中对应客户字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getCustomerField()
        {
            // The customer table pairs tags with field names. Unlike the linkman table, its
            // extension keys are shifted by six.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();
            // Simple scalar customer fields repeat the same name on both sides of the pair.
            dict.Add("TAG_INTERUNIT_FAX", new KeyValuePair<string, string>("Fax", "Fax"));
            dict.Add("TAG_INTERUNIT_SERIALNUMBER", new KeyValuePair<string, string>("SerialNumber", "SerialNumber"));
            dict.Add("TAG_INTERUNIT_NAME", new KeyValuePair<string, string>("Name", "Name"));
            dict.Add("TAG_INTERUNIT_TELEPHONE", new KeyValuePair<string, string>("Telephone", "Telephone"));
            dict.Add("TAG_INTERUNIT_EMAIL", new KeyValuePair<string, string>("Email", "Email"));
            dict.Add("TAG_INTERUNIT_DESCRIPTION", new KeyValuePair<string, string>("Description", "Description"));
            // The style tag yields Style as the Key and StyleName as the Value.
            dict.Add("TAG_INTERUNIT_STYLE", new KeyValuePair<string, string>("Style", "StyleName"));
            // Classification tags 1 to 4 pair CnTypeID in the Key with ClassificationnName in the
            // Value. For example, CLASSIFICATION2 gives C2TypeID and Classification2Name.
            dict.Add("TAG_INTERUNIT_CLASSIFICATION1", new KeyValuePair<string, string>("C1TypeID", "Classification1Name"));
            dict.Add("TAG_INTERUNIT_CLASSIFICATION2", new KeyValuePair<string, string>("C2TypeID", "Classification2Name"));
            dict.Add("TAG_INTERUNIT_CLASSIFICATION3", new KeyValuePair<string, string>("C3TypeID", "Classification3Name"));
            dict.Add("TAG_INTERUNIT_CLASSIFICATION4", new KeyValuePair<string, string>("C4TypeID", "Classification4Name"));
            // The description variant of classification 4 uses the same string on both sides,
            // unlike the four entries above.
            dict.Add("TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION", new KeyValuePair<string, string>("Classification4Name_DESCRIPTION", "Classification4Name_DESCRIPTION"));
            dict.Add("TAG_INTERUNIT_FIELD1", new KeyValuePair<string, string>("Field1", "Field1"));
            dict.Add("TAG_INTERUNIT_FIELD2", new KeyValuePair<string, string>("Field2", "Field2"));
            dict.Add("TAG_INTERUNIT_CREATEDATE", new KeyValuePair<string, string>("CreateDate", "CreateDate"));
            dict.Add("TAG_INTERUNIT_MODIFYDATE", new KeyValuePair<string, string>("ModifyDate", "ModifyDate"));
            dict.Add("TAG_INTERUNIT_FIELD3", new KeyValuePair<string, string>("Field3", "Field3"));
            dict.Add("TAG_INTERUNIT_FIELD4", new KeyValuePair<string, string>("Field4", "Field4"));
            // For customers, 扩展资料N maps to Field(N+6). Worked through: 扩展资料1 gives Field7, 扩展资料2
            // gives Field8, and 扩展资料29 gives Field35.
            dict.Add("扩展资料1", new KeyValuePair<string, string>("Field7", "Field7"));
            dict.Add("TAG_INTERUNIT_FIELD5", new KeyValuePair<string, string>("Field5", "Field5"));
            dict.Add("TAG_INTERUNIT_LINKPERSON", new KeyValuePair<string, string>("LinkMan", "LinkMan"));
            dict.Add("TAG_INTERUNIT_LINKPERSONTEL", new KeyValuePair<string, string>("LinkManTel", "LinkManTel"));
            dict.Add("TAG_INTERUNIT_FIELD6", new KeyValuePair<string, string>("Field6", "Field6"));
            // Same +6 offset: 20 gives Field26, 21 gives Field27, 23 gives Field29.
            dict.Add("扩展资料20", new KeyValuePair<string, string>("Field26", "Field26"));
            dict.Add("扩展资料21", new KeyValuePair<string, string>("Field27", "Field27"));
            dict.Add("扩展资料23", new KeyValuePair<string, string>("Field29", "Field29"));
            // The linked-person mobile tag maps to MobilePhone. The separate
            // TAG_INTERUNIT_MOBILEPHONE further down maps to InterunitMobilePhone, so the two tags
            // reach different fields.
            dict.Add("TAG_INTERUNIT_LINKPERSONMOBILE", new KeyValuePair<string, string>("MobilePhone", "MobilePhone"));
            dict.Add("扩展资料2", new KeyValuePair<string, string>("Field8", "Field8"));
            dict.Add("扩展资料3", new KeyValuePair<string, string>("Field9", "Field9"));
            dict.Add("扩展资料29", new KeyValuePair<string, string>("Field35", "Field35"));
            // The department tag yields Department as the Key and DepartmentName as the Value.
            // getTreeCode maps the same tag to 部门分类.
            dict.Add("TAG_INTERUNIT_DEPARTMENT", new KeyValuePair<string, string>("Department", "DepartmentName"));
           
            // The offset continues for keys 4 to 19. For example, 扩展资料4 gives Field10 and 扩展资料19
            // gives Field25.
            dict.Add("扩展资料4", new KeyValuePair<string, string>("Field10", "Field10"));
            dict.Add("扩展资料5", new KeyValuePair<string, string>("Field11", "Field11"));
            dict.Add("扩展资料6", new KeyValuePair<string, string>("Field12", "Field12"));
            dict.Add("扩展资料7", new KeyValuePair<string, string>("Field13", "Field13"));
            dict.Add("扩展资料8", new KeyValuePair<string, string>("Field14", "Field14"));
            dict.Add("扩展资料9", new KeyValuePair<string, string>("Field15", "Field15"));
            dict.Add("扩展资料10", new KeyValuePair<string, string>("Field16", "Field16"));
            dict.Add("扩展资料11", new KeyValuePair<string, string>("Field17", "Field17"));
            dict.Add("扩展资料12", new KeyValuePair<string, string>("Field18", "Field18"));
            dict.Add("扩展资料13", new KeyValuePair<string, string>("Field19", "Field19"));
            dict.Add("扩展资料14", new KeyValuePair<string, string>("Field20", "Field20"));
            dict.Add("扩展资料15", new KeyValuePair<string, string>("Field21", "Field21"));
            dict.Add("扩展资料16", new KeyValuePair<string, string>("Field22", "Field22"));
            dict.Add("扩展资料17", new KeyValuePair<string, string>("Field23", "Field23"));
            dict.Add("扩展资料18", new KeyValuePair<string, string>("Field24", "Field24"));
            dict.Add("扩展资料19", new KeyValuePair<string, string>("Field25", "Field25"));
            // The three EXPANFIELD tags pair CnTypeID with ClassificationnName for n = 6, 7 and 8.
            dict.Add("TAG_INTERUNIT_EXPANFIELD1", new KeyValuePair<string, string>("C6TypeID", "Classification6Name"));
            dict.Add("TAG_INTERUNIT_EXPANFIELD2", new KeyValuePair<string, string>("C7TypeID", "Classification7Name"));
            dict.Add("TAG_INTERUNIT_EXPANFIELD3", new KeyValuePair<string, string>("C8TypeID", "Classification8Name"));
            dict.Add("扩展资料22", new KeyValuePair<string, string>("Field28", "Field28"));
            dict.Add("扩展资料24", new KeyValuePair<string, string>("Field30", "Field30"));
            dict.Add("扩展资料25", new KeyValuePair<string, string>("Field31", "Field31"));
            dict.Add("扩展资料26", new KeyValuePair<string, string>("Field32", "Field32"));
            dict.Add("扩展资料27", new KeyValuePair<string, string>("Field33", "Field33"));
            dict.Add("扩展资料28", new KeyValuePair<string, string>("Field34", "Field34"));
            // The customer's own mobile, QQ, sex and birthday fields carry an Interunit prefix.
            // That keeps them apart from the linked-person fields above.
            dict.Add("TAG_INTERUNIT_MOBILEPHONE", new KeyValuePair<string, string>("InterunitMobilePhone", "InterunitMobilePhone"));
            dict.Add("TAG_INTERUNIT_QQ", new KeyValuePair<string, string>("InterunitQQNum", "InterunitQQNum"));
            dict.Add("TAG_INTERUNIT_SEX", new KeyValuePair<string, string>("InterunitSex", "InterunitSex"));
            dict.Add("TAG_INTERUNIT_BIRTHDAY", new KeyValuePair<string, string>("InterunitBirthday", "InterunitBirthday"));
            dict.Add("TAG_INTERUNIT_HOLIDAY1", new KeyValuePair<string, string>("Holiday1", "Holiday1"));
            dict.Add("TAG_INTERUNIT_HOLIDAY2", new KeyValuePair<string, string>("Holiday2", "Holiday2"));
            dict.Add("TAG_INTERUNIT_HOLIDAY3", new KeyValuePair<string, string>("Holiday3", "Holiday3"));
            dict.Add("TAG_INTERUNIT_HOLIDAY4", new KeyValuePair<string, string>("Holiday4", "Holiday4"));
            dict.Add("TAG_INTERUNIT_HOLIDAY5", new KeyValuePair<string, string>("Holiday5", "Holiday5"));
            // This key has no TAG_ prefix and equals the pair's Value. Lookups must use
            // "CreatorName" exactly.
            dict.Add("CreatorName", new KeyValuePair<string, string>("CreatorTypeID", "CreatorName"));
            // Numbered department tags pair DepartmentN with DepartmentNName. In getTreeCode,
            // every one of them maps to 部门分类.
            dict.Add("TAG_INTERUNIT_DEPARTMENT1", new KeyValuePair<string, string>("Department1", "Department1Name"));
            dict.Add("TAG_INTERUNIT_DEPARTMENT2", new KeyValuePair<string, string>("Department2", "Department2Name"));
            dict.Add("TAG_INTERUNIT_DEPARTMENT3", new KeyValuePair<string, string>("Department3", "Department3Name"));
            dict.Add("TAG_INTERUNIT_DEPARTMENT4", new KeyValuePair<string, string>("Department4", "Department4Name"));
            // 客户归属替换
            dict.Add("TAG_INTERUNIT_MANAGERTYPEID", new KeyValuePair<string, string>("ManagerTypeID", "ManagerName"));
            // The two user-type tags pair UserTypeIDn with UserTypeIDnName, following the manager
            // entry above.
            dict.Add("TAG_INTERUNIT_USERTYPEID1", new KeyValuePair<string, string>("UserTypeID1", "UserTypeID1Name"));
            dict.Add("TAG_INTERUNIT_USERTYPEID2", new KeyValuePair<string, string>("UserTypeID2", "UserTypeID2Name"));
            // Returns the filled table.
            return dict;
        }

        /// <summary>
        /// 获取日程模块中对应日程字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getActivityField()
        {
            // The activity table mixes TAG_ACTIVITY_ and TAG_Activity_ key spellings. With
            // case-sensitive keys, each must be looked up with the casing used here.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();
            
            dict.Add("TAG_ACTIVITY_SERIALNUMBER", new KeyValuePair<string, string>("SerialNumber", "SerialNumber"));
            dict.Add("TAG_ACTIVITY_SUBJECT", new KeyValuePair<string, string>("Subject", "Subject"));
            // Style, the two classifications and the department split into an ID-style Key and a
            // Name Value. Most other activity entries repeat one string.
            dict.Add("TAG_ACTIVITY_STYLE", new KeyValuePair<string, string>("StyleID", "StyleName"));
            dict.Add("TAG_ACTIVITY_CLASSIFICATION1", new KeyValuePair<string, string>("Classification1", "Classification1Name"));
            dict.Add("TAG_ACTIVITY_CLASSIFICATION2", new KeyValuePair<string, string>("Classification2", "Classification2Name"));
            dict.Add("TAG_ACTIVITY_DESCRIPTION", new KeyValuePair<string, string>("Description", "Description"));
            dict.Add("TAG_ACTIVITY_CREATEDATE", new KeyValuePair<string, string>("CreateDate", "CreateDate"));
            dict.Add("TAG_ACTIVITY_MODIFYDATE", new KeyValuePair<string, string>("ModifyDate", "ModifyDate"));
            // Num1 to Num5, Field1 to Field5 and the two dates map one-to-one with identical
            // strings.
            dict.Add("TAG_Activity_Num1", new KeyValuePair<string, string>("Num1", "Num1"));
            dict.Add("TAG_Activity_Num2", new KeyValuePair<string, string>("Num2", "Num2"));
            dict.Add("TAG_Activity_Num3", new KeyValuePair<string, string>("Num3", "Num3"));
            dict.Add("TAG_Activity_Num4", new KeyValuePair<string, string>("Num4", "Num4"));
            dict.Add("TAG_Activity_Num5", new KeyValuePair<string, string>("Num5", "Num5"));
            dict.Add("TAG_Activity_Field1", new KeyValuePair<string, string>("Field1", "Field1"));
            dict.Add("TAG_Activity_Field2", new KeyValuePair<string, string>("Field2", "Field2"));
            dict.Add("TAG_Activity_Field3", new KeyValuePair<string, string>("Field3", "Field3"));
            dict.Add("TAG_Activity_Field4", new KeyValuePair<string, string>("Field4", "Field4"));
            dict.Add("TAG_Activity_Field5", new KeyValuePair<string, string>("Field5", "Field5"));
            // The tag spells "Commbox" while the fields spell "Combox". Both spellings must stay
            // as written, because the key and the field names are matched separately.
            dict.Add("TAG_Activity_Commbox1", new KeyValuePair<string, string>("Combox1", "Combox1Name"));
            dict.Add("TAG_Activity_Commbox2", new KeyValuePair<string, string>("Combox2", "Combox2Name"));
            dict.Add("TAG_Activity_DateTime1", new KeyValuePair<string, string>("Date1", "Date1"));
            dict.Add("TAG_Activity_DateTime2", new KeyValuePair<string, string>("Date2", "Date2"));
            // This tag also appears in getTreeCode, where it yields 部门分类. Here it yields the
            // Department/DepartmentName pair.
            dict.Add("TAG_Activity_Department", new KeyValuePair<string, string>("Department", "DepartmentName"));
            // SignType and CheckType have no TAG_ prefix. getFeeField uses the same keys with the
            // same pairs.
            dict.Add("SignType", new KeyValuePair<string, string>("SignType", "SignTypeName"));
            dict.Add("CheckType", new KeyValuePair<string, string>("CheckType", "CheckTypeName"));

            // Returns the filled activity table.
            return dict;
        }

        /// <summary>
        /// 获取销售机会模块中对应机会字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getSalesTaskField()
        {
            // The sales-task table holds both task-level tags and TAG_SalesTask_Commodity_
            // line-item tags in one dictionary. A caller cannot tell them apart except by key
            // prefix.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();
            dict.Add("TAG_SalesTask_ProductAll", new KeyValuePair<string,string>("ProductAll","ProductAll"));
			// The interunit tag pairs InterunitTypeID with InterunitName, as in the linkman table.
			dict.Add("TAG_SALESTASK_INTERUNITNAME", new KeyValuePair<string, string>("InterunitTypeID", "InterunitName"));
			dict.Add("TAG_SALESTASK_FIELD1", new KeyValuePair<string,string>("Field1","Field1"));
			// Linkman job, office phone and mobile are stored in generic fields: job in Field5,
			// office phone in Field3, mobile in Field4.
			dict.Add("TAG_SALESTASK_LINKMANJOB", new KeyValuePair<string,string>("Field5","Field5"));
			dict.Add("TAG_SALESTASK_LINKMANOFFICEPHONE", new KeyValuePair<string,string>("Field3","Field3"));
			dict.Add("TAG_SALESTASK_LINKMANMOBILEPHONE", new KeyValuePair<string, string>("Field4", "Field4"));
			// TAG_SALESTASK_QTY and TAG_SalesTask_Commodity_Qty both resolve to ("Qty", "Qty"), so
			// the field name alone does not say which level a value came from.
			dict.Add("TAG_SALESTASK_QTY", new KeyValuePair<string,string>("Qty","Qty"));
			dict.Add("TAG_SALESTASK_LASTMONEY", new KeyValuePair<string,string>("LastMoney","LastMoney"));
			dict.Add("TAG_SALESTASK_SUBJECT", new KeyValuePair<string,string>("Subject","Subject"));
			dict.Add("TAG_SALESTASK_STYLE", new KeyValuePair<string, string>("Style", "StyleName"));
			// These mappings do not follow the tag names. TAG_SALESTASK_BONUS gives
			// StatusID/StatusName and TAG_SALESTASK_STATUS gives
			// Classification1/Classification1Name, so rely on this table rather than the tag's
			// wording.
			dict.Add("TAG_SALESTASK_BONUS", new KeyValuePair<string, string>("StatusID", "StatusName"));
			dict.Add("TAG_SALESTASK_SUM", new KeyValuePair<string,string>("Sum","Sum"));
			dict.Add("TAG_SALESTASK_PLANENDTIME", new KeyValuePair<string,string>("PlanEndTime","PlanEndTime"));
			// The executor, department and creator tags each pair an ID-style Key with a Name
			// Value.
			dict.Add("TAG_SALESTASK_EXCUTORNAME", new KeyValuePair<string, string>("ExcutorTypeID", "ExcutorName"));
			dict.Add("TAG_SALESTASK_DEPARTMENTNAME", new KeyValuePair<string, string>("Department", "DepartmentName"));
			dict.Add("TAG_SALESTASK_STATUS", new KeyValuePair<string, string>("Classification1", "Classification1Name"));
			dict.Add("TAG_SALESTASK_CREATORNAME", new KeyValuePair<string, string>("CreatorTypeID", "CreatorName"));
            dict.Add("TAG_SALESTASK_CREATEDATE", new KeyValuePair<string, string>("CreateDate", "CreateDate"));
            // The assistor tag yields Assistor1TypeID on both sides of the pair.
            dict.Add("TAG_SalesTask_ServiceAssistor", new KeyValuePair<string, string>("Assistor1TypeID", "Assistor1TypeID"));
            dict.Add("TAG_SalesTask_Description", new KeyValuePair<string, string>("Description", "Description"));
            // The key is a Chinese label rather than a TAG_ constant, and it maps to
            // VirtualProfit.
            dict.Add("虚拟利润", new KeyValuePair<string, string>("VirtualProfit", "VirtualProfit"));
            dict.Add("TAG_SalesTask_NotifyTime", new KeyValuePair<string, string>("NotifyTime", "NotifyTime"));
            // Commodity line-item tags start here. Commodity_SerialNumber maps to SerialNumber on
            // both sides.
            dict.Add("TAG_SalesTask_Commodity_SerialNumber", new KeyValuePair<string, string>("SerialNumber", "SerialNumber"));
            // The commodity name tag pairs TypeId as the Key with Name as the Value.
            dict.Add("TAG_SalesTask_Commodity_Name", new KeyValuePair<string, string>("TypeId", "Name"));
            dict.Add("TAG_SalesTask_Commodity_Qty", new KeyValuePair<string, string>("Qty", "Qty"));
            dict.Add("TAG_SalesTask_Commodity_Price", new KeyValuePair<string, string>("Price", "Price"));
            // Sum-style tags map to Total fields here. Sum gives Total, DiscountSum gives
            // DiscountTotal and TaxSum gives TaxTotal. getProductField maps its matching tags to
            // TotalPrice, DiscountSum and TaxSum instead.
            dict.Add("TAG_SalesTask_Commodity_Sum", new KeyValuePair<string, string>("Total", "Total"));
            dict.Add("TAG_SalesTask_Commodity_Field1", new KeyValuePair<string, string>("Field1", "Field1"));
            // Classification1Name appears on both sides, so this entry has no separate ID field.
            dict.Add("TAG_SalesTask_Commodity_Classification1", new KeyValuePair<string, string>("Classification1Name", "Classification1Name"));
            dict.Add("TAG_SalesTask_Commodity_Unit", new KeyValuePair<string, string>("Unit", "Unit"));
            // The note tag maps to Summary, as it does in getProductField.
            dict.Add("TAG_SalesTask_Commodity_Note", new KeyValuePair<string, string>("Summary", "Summary"));
            dict.Add("TAG_SalesTask_Commodity_Discount", new KeyValuePair<string, string>("Discount", "Discount"));
            dict.Add("TAG_SalesTask_Commodity_DiscountPrice", new KeyValuePair<string, string>("DiscountPrice", "DiscountPrice"));
            dict.Add("TAG_SalesTask_Commodity_DiscountSum", new KeyValuePair<string, string>("DiscountTotal", "DiscountTotal"));
            dict.Add("TAG_SalesTask_Commodity_TaxRate", new KeyValuePair<string, string>("TaxRate", "TaxRate"));
            dict.Add("TAG_SalesTask_Commodity_TaxPrice", new KeyValuePair<string, string>("TaxPrice", "TaxPrice"));
            dict.Add("TAG_SalesTask_Commodity_TaxSum", new KeyValuePair<string, string>("TaxTotal", "TaxTotal"));
            dict.Add("TAG_SalesTask_Commodity_Tax", new KeyValuePair<string, string>("Tax", "Tax"));
            // The numeric, date and text extras map one-to-one with identical strings.
            dict.Add("TAG_SalesTask_Commodity_Num1", new KeyValuePair<string, string>("Num1", "Num1"));
            dict.Add("TAG_SalesTask_Commodity_Num2", new KeyValuePair<string, string>("Num2", "Num2"));
            dict.Add("TAG_SalesTask_Commodity_Num3", new KeyValuePair<string, string>("Num3", "Num3"));
            dict.Add("TAG_SalesTask_Commodity_Date1", new KeyValuePair<string, string>("Date1", "Date1"));
            dict.Add("TAG_SalesTask_Commodity_Date2", new KeyValuePair<string, string>("Date2", "Date2"));
            dict.Add("TAG_SalesTask_Commodity_Text1", new KeyValuePair<string, string>("Text1", "Text1"));
            dict.Add("TAG_SalesTask_Commodity_Text2", new KeyValuePair<string, string>("Text2", "Text2"));
            dict.Add("TAG_SalesTask_Commodity_Text3", new KeyValuePair<string, string>("Text3", "Text3"));
            dict.Add("TAG_SalesTask_Commodity_Text4", new KeyValuePair<string, string>("Text4", "Text4"));
            dict.Add("TAG_SalesTask_Commodity_Text5", new KeyValuePair<string, string>("Text5", "Text5"));
            // Returns the combined task and commodity table.
            return dict;
        }

        /// <summary>
        /// 获取费用模块中对应费用字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getFeeField()
        {
            // Fee keys are plain field names with no TAG_ prefix. Several of them map to a
            // different Name field in the pair's Value.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();
            dict.Add("Subject", new KeyValuePair<string, string>("Subject", "Subject"));
            dict.Add("SerialNumber", new KeyValuePair<string, string>("SerialNumber", "SerialNumber"));
            // Department, Classification1, CheckType, SignType and StyleID each pair the key field
            // with a *Name field. For example, StyleID gives StyleName.
            dict.Add("Department", new KeyValuePair<string, string>("Department", "DepartmentName"));
            dict.Add("Classification1", new KeyValuePair<string, string>("Classification1", "Classification1Name"));
            dict.Add("CheckType", new KeyValuePair<string, string>("CheckType", "CheckTypeName"));
            dict.Add("SignType", new KeyValuePair<string, string>("SignType", "SignTypeName"));
            dict.Add("Description", new KeyValuePair<string, string>("Description", "Description"));
            dict.Add("Amount", new KeyValuePair<string, string>("Amount", "Amount"));
            dict.Add("StyleID", new KeyValuePair<string, string>("StyleID", "StyleName"));
            dict.Add("ActualOccurTime", new KeyValuePair<string, string>("ActualOccurTime", "ActualOccurTime"));
            // FeeType yields FeeTypeName as the Value.
            dict.Add("FeeType", new KeyValuePair<string, string>("FeeType", "FeeTypeName"));
            dict.Add("Money", new KeyValuePair<string, string>("Money", "Money"));
            dict.Add("RealDate", new KeyValuePair<string, string>("RealDate", "RealDate"));
            dict.Add("Remark", new KeyValuePair<string, string>("Remark", "Remark"));
            // The key and field spell "InterunitTypeId" with a lower-case d. With case-sensitive
            // keys, it does not match the "InterunitTypeID" spellings used in other tables.
            dict.Add("InterunitTypeId", new KeyValuePair<string, string>("InterunitTypeId", "InterunitName"));
            // FeeUseTypeID pairs with FeeUseName rather than a FeeUseTypeName.
            dict.Add("FeeUseTypeID", new KeyValuePair<string, string>("FeeUseTypeID", "FeeUseName"));

            // Returns the fee table.
            return dict;
        }

          /// <summary>
        /// 获取计划明细处理过程对应字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getSalesTaskProcessNoteField()
        {
            // Every entry in the process-note table uses the same string as key, Key and Value. A
            // lookup simply confirms that the name is a known field.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();
            dict.Add("SaleTaskLevel", new KeyValuePair<string, string>("SaleTaskLevel", "SaleTaskLevel"));
            dict.Add("SaleTaskState", new KeyValuePair<string, string>("SaleTaskState", "SaleTaskState"));
            dict.Add("LastMoney", new KeyValuePair<string, string>("LastMoney", "LastMoney"));
            dict.Add("SaleTaskLevelModifDate", new KeyValuePair<string, string>("SaleTaskLevelModifDate", "SaleTaskLevelModifDate"));
            dict.Add("ToSchedule", new KeyValuePair<string, string>("ToSchedule", "ToSchedule"));
            dict.Add("ScheduleType", new KeyValuePair<string, string>("ScheduleType", "ScheduleType"));
            dict.Add("AllDay", new KeyValuePair<string, string>("AllDay", "AllDay"));
            dict.Add("AllDayDate", new KeyValuePair<string, string>("AllDayDate", "AllDayDate"));
            // The begin, end and all-day date fields are listed as separate keys, each mapping to
            // itself.
            dict.Add("BeginDate", new KeyValuePair<string, string>("BeginDate", "BeginDate"));
            dict.Add("EndDate", new KeyValuePair<string, string>("EndDate", "EndDate"));
            dict.Add("ScheduleZXR", new KeyValuePair<string, string>("ScheduleZXR", "ScheduleZXR"));
            dict.Add("NotifyTime", new KeyValuePair<string, string>("NotifyTime", "NotifyTime"));
            dict.Add("Description", new KeyValuePair<string, string>("Description", "Description"));
            dict.Add("Signed", new KeyValuePair<string, string>("Signed", "Signed"));
            // Auditor is the last entry, again mapping to itself.
            dict.Add("Auditor",new KeyValuePair<string,string>("Auditor","Auditor"));
            // Returns the process-note table.
            return dict;
        }

        /// <summary>
        /// 获取问题处理过程对应字段
        /// </summary>
        public static IDictionary<string, KeyValuePair<string, string>> getServiceProcessField()
        {
            // The service-process table shares some tags with getServiceField but resolves them to
            // different fields.
            Dictionary<string, KeyValuePair<string, string>> dict = new Dictionary<string, KeyValuePair<string, string>>();

            // Here TAG_Service_Classification1 yields ServiceStatus/StatusName, while
            // getServiceField maps the same tag to ServiceState. TAG_Service_Quality pairs
            // ServiceQuality with QualityName.
            dict.Add("TAG_Service_Classification1", new KeyValuePair<string, string>("ServiceStatus", "StatusName"));
            dict.Add("TAG_Service_Quality", new KeyValuePair<string, string>("ServiceQuality", "QualityName"));
            dict.Add("TAG_Service_ServiceResult", new KeyValuePair<string, string>("ServiceResult", "ServiceResult"));
            dict.Add("Description", new KeyValuePair<string, string>("Description", "Description"));
            // Entries without a TAG_ prefix use the field name itself as the key. The employee
            // entry pairs ServiceEmployeeTypeID with ServiceEmployeeName.
            dict.Add("ServiceEmployeeTypeID", new KeyValuePair<string, string>("ServiceEmployeeTypeID", "ServiceEmployeeName"));
            dict.Add("ResponseDate", new KeyValuePair<string, string>("ResponseDate", "ResponseDate"));

            // Returns the service-process table.
            return dict;
        }

        /// <summary>
        /// 获取客服问题模块中对应客服问题字段
        /// </summary>
        public static IDictionary<string, string> getServiceField()
        {
            // Values here are single field names, not pairs. Where a tag stands for a coded value,
            // the name field is chosen directly, for example TAG_Service_Style gives StyleName.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            
            dict.Add("TAG_Service_SerialNumber", "SerialNumber");
            dict.Add("TAG_Service_Num2", "Num2");
            dict.Add("TAG_Service_Num5", "Num5");
            // Field names such as ServiceKowner are matched verbatim and must be kept as written.
            dict.Add("TAG_Service_ServiceKowner", "ServiceKowner");
            dict.Add("TAG_Service_Subject", "Subject");
            dict.Add("TAG_Service_Quality", "QualityName");
            dict.Add("TAG_Service_Num3", "Num3");
            dict.Add("TAG_Service_Num4", "Num4");
            dict.Add("TAG_Service_Date1", "Date1");
            dict.Add("TAG_Service_Date2", "Date2");
            dict.Add("TAG_Service_Combox1", "Combox1Name");
            dict.Add("TAG_Service_Combox2", "Combox2Name");
            dict.Add("TAG_Service_Style", "StyleName");
            // The classification tag resolves to ServiceState in this table, unlike the StatusName
            // pair in getServiceProcessField.
            dict.Add("TAG_Service_Classification1", "ServiceState");
            // The interunit, linkman and executor tags return the name field, for example
            // TAG_Service_InterunitTypeID gives InterunitName.
            dict.Add("TAG_Service_InterunitTypeID", "InterunitName");
            dict.Add("TAG_Service_LinkManTypeID", "LinkManName");
            dict.Add("TAG_Service_LinkManPhone", "LinkManPhone");
            dict.Add("TAG_Service_LinkManMobilePhone", "LinkManMobilePhone");
            dict.Add("TAG_Service_LinkManDepartment", "LinkManDepartment");
            dict.Add("TAG_Service_Description", "Description");
            dict.Add("TAG_Service_Note", "Note");
            dict.Add("TAG_Service_ExcutorTypeID", "ExcutorName");
            dict.Add("TAG_Service_Department", "DepartmentName");
            dict.Add("TAG_Service_ServiceAssistor", "AssistorName");
            dict.Add("TAG_Service_ProductAll", "ProductAll");
            dict.Add("TAG_Service_ResponseDate", "ResponseDate");
            dict.Add("TAG_Service_RequestDate", "RequestDate");
            dict.Add("TAG_Service_Reserve", "Reserve");
            // The question classification, service type and urgency tags return the short fields
            // QName, TName and UName.
            dict.Add("TAG_Service_QuestionClassification", "QName");
            dict.Add("TAG_Service_TypeService", "TName");
            dict.Add("TAG_Service_InterunitAddress", "InterunitAddress");
            dict.Add("TAG_Service_Urgent", "UName");
            dict.Add("TAG_Service_Advise", "Advise");
            dict.Add("TAG_Service_ServiceResult", "ServiceResult");
            // Field1 to Field5 map one-to-one.
            dict.Add("TAG_Service_Field1","Field1");
            dict.Add("TAG_Service_Field2", "Field2");
            dict.Add("TAG_Service_Field3", "Field3");
            dict.Add("TAG_Service_Field4", "Field4");
            dict.Add("TAG_Service_Field5", "Field5");
            // Num1 is added after Num2 to Num5. The order of Add calls does not affect lookups.
            dict.Add("TAG_Service_Num1", "Num1");
            // Returns the service table.
            return dict;
        }

        /// <summary>
        /// 获取产品明细模块中对应产品字段
        /// </summary>
        public static IDictionary<string, string> getProductField()
        {
            // The product line-item table uses single-string values, like getServiceField.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("TAG_Service_Commodity_SerialNumber", "SerialNumber");
            dict.Add("TAG_Service_Commodity_Name", "Name");
            // The quantity tag maps to Amount rather than Qty, unlike TAG_SalesTask_Commodity_Qty
            // in getSalesTaskField.
            dict.Add("TAG_Service_Commodity_Qty", "Amount");
            dict.Add("TAG_Service_Commodity_Price", "Price");
            // The sum tag maps to TotalPrice.
            dict.Add("TAG_Service_Commodity_Sum", "TotalPrice");
            dict.Add("TAG_Service_Commodity_Field1", "Field1");
            dict.Add("TAG_Service_Commodity_Classification1", "Classification1Name");
            dict.Add("TAG_Service_Commodity_Unit", "Unit");
            // The note tag maps to Summary.
            dict.Add("TAG_Service_Commodity_Note", "Summary");
            dict.Add("TAG_Service_Commodity_Discount", "Discount");
            dict.Add("TAG_Service_Commodity_DiscountPrice", "DiscountPrice");
            // DiscountSum and TaxSum keep their Sum names here, whereas the sales-task commodity
            // table uses DiscountTotal and TaxTotal.
            dict.Add("TAG_Service_Commodity_DiscountSum", "DiscountSum");
            dict.Add("TAG_Service_Commodity_TaxRate", "TaxRate");
            dict.Add("TAG_Service_Commodity_TaxPrice", "TaxPrice");
            dict.Add("TAG_Service_Commodity_TaxSum", "TaxSum");
            dict.Add("TAG_Service_Commodity_Tax", "Tax");
            // The numeric, date and text extras map one-to-one with identical names.
            dict.Add("TAG_Service_Commodity_Num1", "Num1");
            dict.Add("TAG_Service_Commodity_Num2", "Num2");
            dict.Add("TAG_Service_Commodity_Num3", "Num3");
            dict.Add("TAG_Service_Commodity_Date1", "Date1");
            dict.Add("TAG_Service_Commodity_Date2", "Date2");
            dict.Add("TAG_Service_Commodity_Text1", "Text1");
            dict.Add("TAG_Service_Commodity_Text2", "Text2");
            dict.Add("TAG_Service_Commodity_Text3", "Text3");
            dict.Add("TAG_Service_Commodity_Text4", "Text4");
            dict.Add("TAG_Service_Commodity_Text5", "Text5");
            // Returns the product table.
            return dict;
        }
    }
}
