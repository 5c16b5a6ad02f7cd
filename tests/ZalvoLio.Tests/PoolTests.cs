using System.Collections.Generic;
using Xunit;
using ZalvoLio.OutSide.BangWoBa;
using ZalvoLio.OutSide.BangWoBa.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Replies the help-me plug-in (037) sends back to the BangWoBa call-back: status 00 with the
    /// JSON payload on success, status 01 with a message otherwise, and an empty query reported
    /// as a missing customer.
    /// </summary>
    public class PoolTests
    {
        [Fact]
        public void QueryReplyWithoutClientsIsAnError()
        {
            Assert.Equal("APIResult;01;指定的客户数据不存在", BangWoBa.FormtQueryClientInfo(true, "", null));
            Assert.Equal("APIResult;01;指定的客户数据不存在",
                BangWoBa.FormtQueryClientInfo(true, "", new Dictionary<string, QueryClientResultItem>()));
        }

        [Fact]
        public void FailedQueryCarriesItsMessage()
        {
            Assert.Equal("APIResult;01;查询错误。", BangWoBa.FormtQueryClientInfo(false, "查询错误。", null));
        }

        [Fact]
        public void QueryReplyLeavesOutNullFields()
        {
            var clients = new Dictionary<string, QueryClientResultItem>
            {
                ["12"] = new QueryClientResultItem { company = new QueryClientResultItem_Client { companyid = "12", companyname = "甲" } }
            };
            Assert.Equal("APIResult;00;{\"12\":{\"company\":{\"companyid\":\"12\",\"companyname\":\"甲\"}}}",
                BangWoBa.FormtQueryClientInfo(true, "", clients));
        }

        [Fact]
        public void LinkmanReplyCarriesOnlyTheId()
        {
            Assert.Equal("APIResult;00;{\"cid\":\"12\"}", BangWoBa.FormtModifyLinkanInfo(true, "", "12"));
            Assert.Equal("APIResult;01;创建联系人失败。", BangWoBa.FormtModifyLinkanInfo(false, "创建联系人失败。", null));
        }

        // The public pool's pages ask 065's tree manager for the customer-type tree by the model's name.
        [Fact]
        public void ThePoolsStyleTreeIsTheCustomerTypeTable()
        {
            var tree = ZalvoLio.PubBusiness.TreeManage.TreeCommonManager.GetTreeTypeInfo(new ZalvoLio.Model.LoginUserInfo("00001", "tester", true), ZalvoLio.Model.TreeType.InterunitStyle);
            Assert.Equal("CRM_InterunitStyle", tree.TableName);
            Assert.Equal("00001", tree.RootID);
        }
    }
}
