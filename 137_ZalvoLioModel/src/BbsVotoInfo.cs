/*
 * Builds a forum vote and its options from a data set with three tables. The first table's first
 * row carries the vote settings, and every row of that table is also turned into an option. The
 * second and third tables each supply one count in a NUM column. Once the options are built, each
 * option's share of the votes cast is computed from those counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Model
{
    [Serializable]
    public class BbsVotoInfo
    {
        /// <summary>
        /// 投票ID
        /// </summary>
        public int VoteId { get; set; }
        /// <summary>
        /// 文章ID
        /// </summary>
        public string ArticleID { get; set; }
        /// <summary>
        /// 是否允许非当事人查看结果
        /// </summary>
        public bool AllowViewVoteResultForOtherMan { get; set; }
        /// <summary>
        /// 是否允许重复投票，1允许多次投票，2不允许重复
        /// </summary>
        public int AccessPerVoteNumber { get; set; }
        /// <summary>
        /// 已经投票人数
        /// </summary>
        public int AttendVotoCount { get; set; }
        /// <summary>
        ///允许投票人数（1允许投票多少次，2允许投票人数）
        /// </summary>
        public int AllowVotoPersonalCount { get; set; }
        /// <summary>
        /// 投票选项
        /// </summary>
        public List<BbsVoteOptionInfo> VoteOptions { get; set; }
        
        /// <summary>
        /// 可以参与投票的人员
        /// </summary>
        public string VotoEmployeeTypeID { get; set; }

        public int VoteMinNum { get; set; }

        public BbsVotoInfo()
        { 
            // Only this constructor sets the default of 1; the data set constructor does not call
            // it, so a null data set leaves this at 0.
            this.AccessPerVoteNumber = 1;
        }

        public BbsVotoInfo(DataSet ds)
        {
            // The code assumes all three tables exist and each has at least one row; otherwise
            // indexing throws.
            if (ds != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(ds.Tables[0].Rows[0]);
                // Calling .Value on a null nullable throws, so TypeID, AccessPerVoteNum and both
                // NUM columns must not be null.
                this.VoteId = reader.ReadInt("TypeID").Value;
                this.ArticleID = reader.ReadString("ArticleID");
                // Only a ViewControl of exactly 2 gives true; null or any other value gives false.
                this.AllowViewVoteResultForOtherMan = reader.ReadInt("ViewControl") == 2;
                this.AccessPerVoteNumber = reader.ReadInt("AccessPerVoteNum").Value;
                // Unlike the other integer reads, a null minimum falls back to 0 instead of
                // throwing.
                this.VoteMinNum = reader.ReadInt("voteminnum") ?? 0;
                //允许投票多少人
                reader =DbFieldReaderFactory.CreateReader(ds.Tables[1].Rows[0]);
                this.AllowVotoPersonalCount = reader.ReadInt("NUM").Value;
                //参与投票人数
                reader = DbFieldReaderFactory.CreateReader(ds.Tables[2].Rows[0]);
                this.AttendVotoCount = reader.ReadInt("NUM").Value;


                // This is a constant, not a value read from the data set.
                this.VotoEmployeeTypeID = "biz://activity.involvesubobject.permissions.zhineng";
                this.VoteOptions=new List<BbsVoteOptionInfo>();
                // Options are read from the same table as the vote settings, so each of its rows
                // must hold both kinds of columns.
                foreach (DataRow option in ds.Tables[0].Rows)
                {
                    BbsVoteOptionInfo info = new BbsVoteOptionInfo(option);
                    this.VoteOptions.Add(info);
                }

                
                // If the allowed count is 0 or less, no percentages are set and each option keeps
                // whatever Percent its own constructor gave it.
                if (this.AllowVotoPersonalCount > 0)
                {
                    //先计算百分比
                    foreach (BbsVoteOptionInfo info in this.VoteOptions)
                    {
                        // With no votes cast, every option gets 0, which avoids dividing by zero.
                        if (this.AttendVotoCount == 0)
                            info.Percent = 0;
                        else
                            info.Percent = Math.Round((float)info.ResultCount / this.AttendVotoCount, 2, MidpointRounding.ToEven);
                    }
                }
            }
        }
    }
}
