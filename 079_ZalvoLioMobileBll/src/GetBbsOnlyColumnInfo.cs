/*
 * Returns one BBS column's settings for mobile, with HasAdd telling whether the current user may
 * add topics there. The column is loaded through BBsCategoryManager and its rights come from
 * RightManager. The fields are copied into a mobile BbsCategoryInfo, which becomes the only entity
 * of a successful FetchResult. A blank columnTypeId returns a failure early; every other path sets
 * re, which is returned once at the end.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取指定的栏目信息。
    /// </summary>
    public class GetBbsOnlyColumnInfo : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            FetchResult re;
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);

                string columnTypeId = cmd.Parameters["columnTypeId"] as string;

                if (string.IsNullOrWhiteSpace(columnTypeId))
                {
                    re = new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "请选择指定的栏目。"
                    };
                    return re;
                }

                // If info is null, reading info.TypeID throws a NullReferenceException, and the
                // catch turns it into a failed result.
                var info = new BBsCategoryManager(CurrentUser).GetCategoryInfo(columnTypeId);

                var bbsRight = new RightManager(CurrentUser).GetBBSRight(info.TypeID);
                // The int indexer on BitVector32 treats its argument as a mask, so each right
                // below counts only when all of its bits are set in bbsRight.
                BitVector32 rightBits = new BitVector32((int)bbsRight);

                // Several flags change type on the way. isIntegral, IsExpand and OptionFinish
                // become 1 or 0, and the Convert.ToBoolean fields become bool. A null ID gives an
                // empty Id string and a null SonNumber gives 0, so the mobile model never receives
                // null for those two.
                var bbscInfo = new Model.BbsCategoryInfo()
                {
                    TypeID = info.TypeID,
                    ColumnStyleID = info.ColumnStyleID,
                    ColumnMaster = info.ColumnMaster,
                    ColumnMasterName = info.ColumnMasterName,
                    Description = info.Description,
                    IsAutoAddNews = info.IsAutoAddNews,
                    IsAutoOrder = info.IsAutoOrder,
                    IsAutoReplayNews = info.IsAutoReplayNews,
                    IsDisableEdit = Convert.ToBoolean(info.IsDisableEdit),
                    isIntegral = info.isIntegral ? 1 : 0,
                    IsEssenceColumn = info.IsEssenceColumn,
                    IsCascade = Convert.ToBoolean(info.IsCascade),
                    IsExpand = Convert.ToBoolean(info.IsExpand) ? 1 : 0,
                    IsNewArticle = Convert.ToBoolean(info.IsNewArticle),
                    FormId = info.FormId,
                    IsNoCopy = Convert.ToBoolean(info.IsNoCopy),
                    IsSystem = info.IsSystem,
                    NeedAudit = info.NeedAudit,
                    OptionFinish = info.OptionFinish ? 1 : 0,
                    Name = info.Name,
                    ParentTypeID = info.ParentTypeID,
                    ParentName = info.ParentName,
                    Id = info.ID == null ? "" : info.ID.ToString(),
                    ChannelID = info.ChannelID,
                    FontColor = info.FontColor,
                    ImageFileName = info.ImageFileName,
                    Right = info.Right,
                    SonCounter = info.SonCounter,
                    SonNumber = info.SonNumber == null ? 0 : (int)info.SonNumber,
                    SortOrder = info.SortOrder,
                    SortTypeID = info.SortTypeID

                };
                // Admins and users holding Manage, CreateArticle or Master may add topics. This
                // matches the rule used in GetBbsColumn, so the two should change together.
                if ((CurrentUser.IsAdmin || rightBits[(int)(BbsRightType.Manage)] || rightBits[(int)(BbsRightType.CreateArticle)] || rightBits[(int)(BbsRightType.Master)]))
                {
                    bbscInfo.HasAdd = true;
                }
                else
                {
                    bbscInfo.HasAdd = false;
                }
                // The column goes back as a one-element Entities list, the same shape the list
                // commands use.
                re = new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>()
                    {
                        bbscInfo
                    }
                };
            }
            catch (Exception e)
            {
                re = new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                };
            }
            return re;
        }
    }
}
