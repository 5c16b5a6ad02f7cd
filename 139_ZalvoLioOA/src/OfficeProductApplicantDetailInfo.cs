/*
 * Holds an office product applicant's detail: it extends the sum model with the bill id, bill
 * subject and application time. The row constructor lets the base read its own columns, then
 * resets this class's defaults through init and overwrites them with non-null values from the row.
 */
using System;
using System.Data;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    public class OfficeProductApplicantDetailInfo : OfficeProductApplicantSumInfo
    {
        public int BillID { get; set; }

        public string BillSubject { get; set; }

        public DateTime ApplicantTime { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null unless a caller assigns it.
        /// </summary>
        public string CRMApplicantTime { get; set; }

        private void init()
        {
            BillID = 0;
            BillSubject = string.Empty;
            ApplicantTime = DateTime.Now;
        }

        public OfficeProductApplicantDetailInfo()
        {
            init();
        }


        public OfficeProductApplicantDetailInfo(DataRow row)
            : base(row)
        {
            // A null BillID keeps 0, and a null ApplicantTime keeps the current time set here.
            init();

            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                int? billID = reader.ReadInt("BillID");

                if (billID != null)
                {
                    BillID = (int)billID;
                }

                BillSubject = reader.ReadString("BillSubject");

                DateTime? applicantTime = reader.ReadDateTime("ApplicantTime");

                if (applicantTime != null)
                {
                    ApplicantTime = (DateTime)applicantTime;
                }

            }
        }
    }
}
