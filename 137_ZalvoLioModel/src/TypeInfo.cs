/*
 * Maps a type or template row to a type entry: its object type, linked type ID and name, its own
 * name, a default flag, form usage, form ID and sort order. Several properties read columns with
 * different names.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class TypeInfo
    {
        public int? ID { get; set; }

        public string CoObjectType { get; set; }

        public int? CoTypeID { get; set; }

        public string CoTypeName { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool UseForm { get; set; }

        public int? SortOrder { get; set; }

        public int? FormID { get; set; }

        public TypeInfo() { }

        public TypeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
                ID = db.ReadInt("ID");
                CoObjectType = db.ReadString("CoObjectType");
                CoTypeID = db.ReadInt("CoTypeID");
                // Name comes from the TempletName column, and CoTypeName below comes from
                // ContractTypeName.
                Name = db.ReadString("TempletName");

                // IsDefault and UseForm are non-nullable, so a column that yields no value leaves
                // them false. Each of these columns is read twice, once to test it and once to
                // take the value.
                if (db.ReadBool("IsDefault") != null)
                    IsDefault = db.ReadBool("IsDefault").Value;

                SortOrder = db.ReadInt("SortOrder");

                CoTypeName = db.ReadString("ContractTypeName");


                FormID = db.ReadInt("FormID");

                if (db.ReadBool("UseForm") != null)
                    UseForm = db.ReadBool("UseForm").Value;


            }
        }
    }
}
