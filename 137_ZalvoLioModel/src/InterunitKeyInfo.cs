/*
 * Holds one customer record with its phone, type, style, creator, department and manager fields
 * and two view-permission flags. It is either built empty and filled by hand, or built from a
 * DataRow. The row constructor gets a field reader from DbFieldReaderFactory and copies each
 * column into the property of the same name, using ReadString, ReadInt or ReadBool to match the
 * property's type.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    public class InterunitKeyInfo
    {
        public string HomePhone { get; set; }
        public Nullable<int> ID { get; set; }
        public Nullable<bool> IsDeleted { get; set; }
        public string LinkName { get; set; }
        public string LinkTypeID { get; set; }
        public string MobilePhone { get; set; }
        public string Name { get; set; }
        public string OfficePhone { get; set; }
        public string Style { get; set; }
        public string StyleName { get; set; }
        public string Telephone { get; set; }
        public string TypeID { get; set; }
        public Nullable<bool> TelPhoneIsSecrecy { get; set; }

        public bool HasInterunitViewRight { get; set; }
        public bool HasLinkmanViewRight { get; set; }

        public string CreatorName { get; set; }

        public string Department { get; set; }
        public string DepartmentName { get; set; }
        public string ManagerTypeID { get; set; }
        public string ManagerName { get; set; }


        public InterunitKeyInfo() { }
        /// <summary>
        /// If row is null, nothing is read: strings and nullable fields stay null, and both
        /// view-right flags stay false.
        /// </summary>
        public InterunitKeyInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                HomePhone = reader.ReadString("HomePhone");
                ID = reader.ReadInt("ID");
                IsDeleted = reader.ReadBool("IsDeleted");
                LinkName = reader.ReadString("LinkName");
                LinkTypeID = reader.ReadString("LinkTypeID");
                MobilePhone = reader.ReadString("MobilePhone");
                Name = reader.ReadString("Name");
                OfficePhone = reader.ReadString("OfficePhone");
                Style = reader.ReadString("Style");
                StyleName = reader.ReadString("StyleName");
                Telephone = reader.ReadString("Telephone");
                TypeID = reader.ReadString("TypeID");
                TelPhoneIsSecrecy = reader.ReadBool("TelPhoneIsSecrecy");

                CreatorName = reader.ReadString("CreatorName");

                // The two view-right properties are plain bool and cannot hold null, so the read
                // result is first kept as object and a null read becomes false; for example, a
                // null HasLinkmanViewRight gives false, while a true read stays true.
                object viewRight = reader.ReadBool("HasInterunitViewRight");
                HasInterunitViewRight = viewRight != null ? Convert.ToBoolean(viewRight) : false;
                viewRight = reader.ReadBool("HasLinkmanViewRight");
                HasLinkmanViewRight = viewRight != null ? Convert.ToBoolean(viewRight) : false;

                Department = reader.ReadString("Department");
                DepartmentName = reader.ReadString("DepartmentName");
                ManagerTypeID = reader.ReadString("ManagerTypeID");
                ManagerName = reader.ReadString("ManagerName");

            }
        }
    }




}
