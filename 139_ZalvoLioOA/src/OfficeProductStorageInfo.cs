/*
 * Holds the stock of one office product: its identifying and naming text, an Amount, a Balance,
 * and an average price taken as their ratio. It is built either empty, with zero and empty-string
 * defaults, or from a DataRow. The row constructor runs those defaults first and then overwrites
 * them with the row's values.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    public class OfficeProductStorageInfo
    {
        public int ID { get; set; }

        public String ProductTypeID { get; set; }

        public String ProductSerialNumber { get; set; }

        public String ProductName { get; set; }

        public String ProductUnit { get; set; }

        public Decimal Amount { get; set; }

        public Decimal Balance { get; set; }

        public Decimal AVGPrice
        {
            get
            {
                // Decimal division by zero throws, so an Amount of zero or below returns 0
                // instead. For example, a Balance of 150 and an Amount of 12 give 12.5.
                return Amount > 0 ? Balance / Amount : 0;
            }
        }

        public OfficeProductStorageInfo()
        {
            ID = 0;
            ProductTypeID = String.Empty;
            ProductSerialNumber = String.Empty;
            ProductName = String.Empty;
            ProductUnit = String.Empty;
            Amount = 0;
            Balance = 0;
        }

        /// <summary>
        /// Chaining to this() sets the defaults first, so a null ID, Amount or Balance column keeps
        /// 0.
        /// </summary>
        public OfficeProductStorageInfo(DataRow row)
            : this()
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                int? id = reader.ReadInt("ID");
                if (id != null)
                {
                    ID = (int)id;
                }

                ProductTypeID = reader.ReadString("ProductTypeID");
                ProductSerialNumber = reader.ReadString("ProductSerialNumber");
                ProductName = reader.ReadString("ProductName");
                ProductUnit = reader.ReadString("ProductUnit");


                Decimal? amount = reader.ReadDecimal("Amount");

                if (amount != null)
                {
                    Amount = (Decimal)amount;
                }

                Decimal? balance = reader.ReadDecimal("Balance");

                if (balance != null)
                {
                    Balance = (Decimal)balance;
                }
            }
        }
    }
}
