/*
 * Turns a DataRow into a CommentInfo through one of two stateless static Create overloads. Each
 * returns a new entity even for a null row, leaving its properties at their defaults in that case.
 * The first overload picks column names by CrmBizObjectType, because each object type keeps its
 * type id, text and creator under different columns, and then reads the fields shared by all
 * types. The second serves task comments and switches between summary and non-summary columns with
 * a flag. Both use DateTime.Now when CreateDate is null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class CommentEntityBuilder
    {
        public static CommentInfo Create(ZalvoLio.Model.CrmBizObjectType coObject, DataRow dr)
        {
            var entity = new CommentInfo();
            if (dr != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(dr);
                // ID must be non-null, because a null from ReadInt makes .Value throw
                // InvalidOperationException.
                entity.ID = reader.ReadInt("ID").Value;
                // A type not listed here matches no case and leaves TypeID, Content and
                // CreatorName null, while the shared fields below are still read. Contract and
                // ContractExec read identical columns. Contract, ContractExec, Service and
                // SalesTask take the creator from Name instead of CreatorName.
                switch (coObject)
                {
                    case CrmBizObjectType.Fee:
                        entity.TypeID = reader.ReadString("CoFeeTypeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("CreatorName");
                        break;
                    case CrmBizObjectType.Contract:
                        entity.TypeID = reader.ReadString("ContractTypeID");
                        entity.Content = reader.ReadString("Content");
                        entity.CreatorName = reader.ReadString("Name");
                        break;
                    case CrmBizObjectType.ContractExec:
                        entity.TypeID = reader.ReadString("ContractTypeID");
                        entity.Content = reader.ReadString("Content");
                        entity.CreatorName = reader.ReadString("Name");
                        break;
                    case CrmBizObjectType.Activity:
                        entity.TypeID = reader.ReadString("CoActivityTypeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("CreatorName");
                        break;
                    case CrmBizObjectType.Price:
                        entity.TypeID = reader.ReadString("CoPriceTypeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("CreatorName");
                        break;
                    case CrmBizObjectType.Service:
                        entity.TypeID = reader.ReadString("ServiceTypeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("Name");
                        break;
                    case CrmBizObjectType.SalesTask:
                        entity.TypeID = reader.ReadString("SalesTaskTypeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("Name");
                        break;
                    case CrmBizObjectType.Schedule:
                        entity.TypeID = reader.ReadString("CoScheduleTypeID");
                        entity.CreatorName = reader.ReadString("CreatorName");
                        entity.Content = reader.ReadString("Description");
                        break;
                    // Only AllCanReport fills NodeID. It assigns ReadInt's result directly,
                    // without .Value, so a null NodeID does not throw here.
                    case CrmBizObjectType.AllCanReport:
                        entity.TypeID = reader.ReadString("TypeID");
                        entity.NodeID = reader.ReadInt("NodeID");
                        entity.Content = reader.ReadString("Description");
                        entity.CreatorName = reader.ReadString("CreatorName");
                        break;
                }

                // These columns are read the same way for every object type. The creator duty
                // comes from the Duty column here, but from CreatorDuty in the other overload.
                entity.CreatorTypeID = reader.ReadString("CreatorTypeID");                
                var createdate = reader.ReadDateTime("CreateDate");
                // A null CreateDate becomes the local time at the moment of building, so two
                // builds of the same row can hold different dates.
                entity.CreateDate = createdate.HasValue ? createdate.Value : DateTime.Now;
                entity.CreatorDuty = reader.ReadString("Duty");
            }
            return entity;
        }
        /// <summary>
        /// Builds from a task-comment row. isSummaryComment is stored on the entity and decides
        /// which column supplies TypeID and whether FormID is read.
        /// </summary>
        public static CommentInfo Create(bool isSummaryComment, DataRow dr)
        {
            var entity = new CommentInfo();

            if (dr != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(dr);
                var createDate = reader.ReadDateTime("CreateDate");
                entity.CreateDate = createDate.HasValue ? createDate.Value : DateTime.Now;
                entity.CreatorTypeID = reader.ReadString("CreatorTypeID");
                entity.CreatorName = reader.ReadString("CreatorName");
                entity.CreatorDuty = reader.ReadString("CreatorDuty");
                entity.Content = reader.ReadString("Description");
                // As in the other overload, a null ID throws InvalidOperationException through
                // .Value.
                entity.ID = reader.ReadInt("ID").Value;
                entity.IsSmmaryComment = isSummaryComment;
                if (isSummaryComment)
                {
                    // Summary comments take TypeID from SummaryID and also read the nullable
                    // FormID. Other comments take it from MyTsakTypeID and leave FormID at its
                    // default.
                    entity.TypeID = reader.ReadString("SummaryID");
                    entity.FormID = reader.ReadInt("FormID");
                }
                else
                {
                    entity.TypeID = reader.ReadString("MyTsakTypeID");
                }
            }
            return entity;
        }
    }
}
