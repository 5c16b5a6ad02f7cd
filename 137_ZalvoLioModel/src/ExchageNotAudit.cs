/*
 * Reads one record of sale data, together with its audit and check state, from a DataRow. Dates,
 * amounts and flags stay nullable, so a null value in the row stays null. The check state is
 * parsed from its database string through CheckStateTypeDBMap, and its display name is computed
 * from it once, during construction.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using System.Data;

namespace ZalvoLio.Model
{
   public class ExchageNotAudit
    {
       public ExchageNotAudit() { }
       public ExchageNotAudit(DataRow row)
       {
           // A null row leaves every property null.
           if (row == null) return;
           var reader = DbFieldReaderFactory.CreateReader(row);
           // The typeId column becomes SaletypeId and CreatorTypeId becomes CreateTypeID. The
           // other properties take the column of the same name, apart from letter case.
           this.SaletypeId = reader.ReadString("typeId");
           this.sDate = reader.ReadDateTime("sDate");
           this.aDate = reader.ReadDateTime("aDate");
           this.nGetMoney = reader.ReadDecimal("nGetMoney");
           this.ArMoney = reader.ReadDecimal("ArMoney");
           this.Description = reader.ReadString("Description");
           this.Subject = reader.ReadString("Subject");
           this.BuyerTypeID = reader.ReadString("BuyerTypeID");
           this.InterunitName = reader.ReadString("InterunitName");
           this.Sum = reader.ReadDecimal("sum");
           this.isAudit = reader.ReadInt("isAudit");
           this.ID=reader.ReadInt("ID");
           this.CreateTypeID=reader.ReadString("CreatorTypeId");
           this.PayMoney=reader.ReadDecimal("PayMoney");
           this.GatherSubject = reader.ReadString("gatherSubject");
           this.CheckState = CheckStateTypeDBMap.FromDBString2(reader.ReadString("checkState"));
           // CheckStateName is fixed here and later changes to CheckState do not update it. When
           // the state could not be mapped, CheckState stays null and the name shows the display
           // name of CheckStateType.CheckBefore.
           this.CheckStateName = this.CheckState.HasValue ? this.CheckState.Value.GetNamedEnumItemDisplayName() : CheckStateType.CheckBefore.GetNamedEnumItemDisplayName();
       }
       public int? ID { set; get; }
       public string SaletypeId { set; get; }
       public DateTime? sDate { set; get; }
       public DateTime? aDate { set; get; }
       public string Description { set; get; }
       public decimal? nGetMoney { set; get; }
       public decimal? Sum { set; get; }
       public decimal? ArMoney { set; get; }
       public string Subject { set; get; }
       public string BuyerTypeID { set; get; }
       public string InterunitName { set; get; }
       public int? isAudit { set; get; }
       public string CreateTypeID { set; get; }
       public decimal? PayMoney { set; get; }
       public CheckStateType? CheckState { set; get; }
       public string CheckStateName { set; get; }
       public string GatherSubject { set; get; }
    }
}
