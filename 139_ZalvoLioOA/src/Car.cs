/*
 * Holds one vehicle record and fills it from a database row through the field reader. Every
 * property is nullable or a bool that defaults to false, so a Car built without a row, or from a
 * null row, has every value unset. The row constructor copies each column, converts the numeric
 * State into CarStateType along with its display name, and maps null reminder flags to false.
 */
using ZalvoLio.Model;
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.OA
{
    public class Car
    {
        public int? Id
        {
            get;
            set;
        }

        public string PlateNumber
        {
            get;
            set;
        }

        public string PlateMode
        {
            get;
            set;
        }

        public string EngineNumber
        {
            get;
            set;
        }

        public DateTime? BuyDate
        {
            get;
            set;
        }

        public decimal? BuyPrice
        {
            get;
            set;
        }

        public decimal? PerKMFee
        {
            get;
            set;
        }

        public int? YearDetectionMonth
        {
            get;
            set;
        }

        public int? YearDetectionDay
        {
            get;
            set;
        }

        public bool RemindEnable
        {
            get;
            set;
        }

        public bool OfflineSendSms
        {
            get;
            set;
        }

        public int? RemindInterval
        {
            get;
            set;
        }

        public int? PassengerNumber
        {
            get;
            set;
        }

        public CarStateType? State
        {
            get;
            set;
        }

        public string StateName
        {
            get;
            set;
        }

        public string DriverTypeId
        {
            get;
            set;
        }

        public string DriverName
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        public string CreatorTypeId
        {
            get;
            set;
        }

        public DateTime? CreateDate
        {
            get;
            set;
        }

        public Car()
        {
        }

        public Car(DataRow row)
        {
            // A null row leaves every property at its default, the same result as the
            // parameterless constructor.
            if (row == null)
            {
                return;
            }

            ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
            this.Id = sqlReader.ReadInt("Id");
            this.PlateNumber = sqlReader.ReadString("PlateNumber");
            this.PlateMode = sqlReader.ReadString("PlateMode");
            this.EngineNumber = sqlReader.ReadString("EngineNumber");
            this.BuyDate = sqlReader.ReadDateTime("BuyDate");
            this.BuyPrice = sqlReader.ReadDecimal("BuyPrice");
            this.PerKMFee = sqlReader.ReadDecimal("PerKMFee");
            this.YearDetectionMonth = sqlReader.ReadInt("YearDetectionMonth");
            this.YearDetectionDay = sqlReader.ReadInt("YearDetectionDay");
            this.PassengerNumber = sqlReader.ReadInt("PassengerNumber");

            {
                // State is cast only when the column has a value, and the cast does not check that
                // the number names a CarStateType member.
                int? tempState = sqlReader.ReadInt("State");
                if (tempState != null)
                {
                    this.State = (CarStateType)tempState.Value;
                }
                // StateName is computed after State is settled, including when State stayed null,
                // so it always comes from the final State value.
                this.StateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.State);
            }

            this.DriverTypeId = sqlReader.ReadString("DriverTypeId");
            this.DriverName = sqlReader.ReadString("DriverName");
            this.Phone = sqlReader.ReadString("Phone");
            this.Remark = sqlReader.ReadString("Remark");
            this.CreatorTypeId = sqlReader.ReadString("CreatorTypeId");
            this.CreateDate = sqlReader.ReadDateTime("CreateDate");

            bool? tempReadBool = sqlReader.ReadBool("RemindEnable");
            // The two flags are non-nullable bools, so a null column becomes false; the same
            // temporary is reused for the second read.
            this.RemindEnable = tempReadBool != null ? tempReadBool.Value : false;
            tempReadBool = sqlReader.ReadBool("OfflineSendSms");
            this.OfflineSendSms = tempReadBool != null ? tempReadBool.Value : false;

            // RemindInterval stays nullable, unlike the two reminder flags above.
            this.RemindInterval = sqlReader.ReadInt("RemindInterval");
        }
    }
}
