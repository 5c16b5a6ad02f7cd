/*
 * Carries a sign record's state on top of the shared base data, built either from object type,
 * object type ID and employee type ID, or from a data row whose common fields the base constructor
 * reads.
 */
namespace ZalvoLio.CheckAndSign
{
    using System;
    using ZalvoLio.Model;
    using ZalvoLio.Common.DataReader;
    using ZalvoLio.Common.Util;
    using System.Data;

    [Serializable]
    public class CoSignInfo : CoCheckAndSignInfoBase
    {
        public SignActionType? SignState { get; set; }        

        public string SignStateName { get; set; }
        
        public CoSignInfo(CrmBizObjectType coObjectType, string coObjectTypeID, string emplyeeTypeID)
            : base(coObjectType, coObjectTypeID, emplyeeTypeID)
        {
        }

        public CoSignInfo(DataRow row)
            : base(row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // State must hold a value, or Value throws.
            SignState = (SignActionType)reader.ReadInt("State").Value;
            SignStateName = EnumNameConvert.GetNamedEnumItemDisplayName(SignState);
        }
    }
}
