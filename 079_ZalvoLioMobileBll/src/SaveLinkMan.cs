/*
 * Saves a new contact posted from the mobile client, then stores its head pictures and
 * attachments. The first posted entity is required, and its master data must name a customer
 * through InterunitTypeID, the field AddLinkManView places first in the form. The contact is saved
 * through LinkMananager before any files, so the TypeID stamped on each file is read after that
 * call. Success returns a fixed confirmation message, while validation failures and exceptions
 * return IsSuccess false with a message.
 */
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CommonBusiness;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    //添加联系人
    public class SaveLinkMan : Map.BllBase
    {
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                ZalvoLio.Mobile.Map.CmdLight<CrmBizObjectPostData<LinkManInfo>> cmdObj = JsonConvert.DeserializeObject<Map.CmdLight<CrmBizObjectPostData<LinkManInfo>>>(cmdJson);
               
                var obj=cmdObj.Entities.FirstOrDefault();

                if (obj==null)
                {
                    return (new Map.FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    });
                }
                // A blank customer id stops the request before anything is written.
                if (string.IsNullOrWhiteSpace(obj.MasterData.InterunitTypeID))
                {
                    return (new Map.FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "创建联系人必须填写客户才能保存。"
                    });
                }

                new LinkMananager(CurrentUser).LinkManOperation(obj.MasterData, false);

                //-----------------------------------------------------------------
                //保存照片
                if (obj.MasterData.HeadPicInfo != null && obj.MasterData.HeadPicInfo.Count > 0)
                {
                    // Head pictures are tagged as ContactPicture objects of this contact, with the
                    // current user as creator and the server's local time as upload time.
                    obj.MasterData.HeadPicInfo.ForEach(item =>
                    {
                        item.CreatorTypeID = CurrentUser.TypeID;
                        item.CoObjectTypeID = obj.MasterData.TypeID;
                        item.CoObject = CrmBizObjectType.ContactPicture;
                        item.UploadTime = DateTime.Now;
                    });
                    new AnnexManager(this.CurrentUser).Add(obj.MasterData.HeadPicInfo);
                }
                //--------------------------------------------------------------------------
                    //保存附件
                    if (obj.MasterData.Annexs != null && obj.MasterData.Annexs.Count > 0)
                    {
                        // Attachments get the same tagging as head pictures except for CoObject,
                        // which is Linkman.
                        obj.MasterData.Annexs.ForEach(item =>
                        {
                            item.CreatorTypeID = CurrentUser.TypeID;
                            item.CoObjectTypeID = obj.MasterData.TypeID;
                            item.CoObject = CrmBizObjectType.Linkman;
                            item.UploadTime = DateTime.Now;
                        });
                        
                        new AnnexManager(this.CurrentUser).Add(obj.MasterData.Annexs); 
                    }
                    //---------------------------------------------------------------------------


                return (new Map.FetchResult()
                {
                    IsSuccess = true,
                    Msg="添加联系人成功。"
                });

            }
            catch(Exception e)
            {
                // An exception from the picture or attachment step also lands here, after the
                // contact itself has already been saved.
                return (new Map.FetchResult(){ 
                IsSuccess=false,
                Msg=e.Message
                });
            }
        }
    }
}
