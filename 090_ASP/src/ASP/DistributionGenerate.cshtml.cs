/*
 * Renders a list of service requests as HTML, one block per request, and writes nothing beyond a
 * line break when the list is null or empty. Each block opens with an action bar whose two links
 * depend on the ViewBag flags and on whether the request already has a linked product. Then comes
 * a table of the customer, contact, question and handling details, and the request's attachment
 * list rendered through the AnnexListView partial. The links and the outer block carry the request
 * id and other values as HTML attributes, so client-side script bound to their class names can act
 * on a chosen request.
 */
#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Web.Mvc.Html;

    ///<summary>
    ///Class _Views_Plug_QYHInterunitCircle_DistributionGenerate_cshtml.
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [global::System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/DistributionGenerate.cshtml")]
    public class _Views_Plug_QYHInterunitCircle_DistributionGenerate_cshtml : System.Web.Mvc.WebViewPage<System.Collections.Generic.List<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>>
    {
        /// <summary>
        /// Nothing is set up here; all input arrives through Model and ViewBag, which MVC assigns
        /// before Execute runs.
        /// </summary>
        public _Views_Plug_QYHInterunitCircle_DistributionGenerate_cshtml()
        {
        }
        /// <summary>
        /// Writes the markup in document order: WriteLiteral emits text unencoded, while Write and
        /// WriteAttribute HTML-encode values unless they are already IHtmlString.
        /// </summary>
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 2 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
  
    // The guard renders no placeholder text, so an empty result leaves the container with just the
    // leading line break.
    if (Model != null && Model.Count > 0)
    {
        // ViewBag is dynamic, so an unset entry reads as null and falls back to false; a set entry
        // must hold a bool, or the assignment fails when it is converted at runtime.
        bool allowdelete = ViewBag.AllowRemoveRequest != null ? ViewBag.AllowRemoveRequest : false;
        bool allowupdateproduct = ViewBag.AllowUpdateProduct != null ? ViewBag.AllowUpdateProduct : false;
        // Both flags are read once before the loop and apply the same way to every item.
        foreach (var item in Model)
        {

            
            #line default
            #line hidden
// The action bar div is written for every item, even when neither link below is emitted, leaving
// an empty div with margins.
WriteLiteral("        <div");

WriteLiteral(" style=\" margin: 0 20px;\"");

WriteLiteral(">\r\n");

            
            #line 10 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
            // The product link appears only when no product is linked (InterunitProductId 0) and
            // the flag is on; for example, an item with product id 5 never gets the link, whatever
            // the flag says.
            if (item.InterunitProductId == 0 && allowupdateproduct)
            {

            
            #line default
            #line hidden
WriteLiteral("                <a");

WriteLiteral(" style=\" padding-right:10px;\"");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" class=\"comp-interunit-product\"");

// The compid, interunittypeid, interunitname and productname attributes give the script behind
// comp-interunit-product the request id and customer details; each value is HTML-encoded.
WriteAttribute("compid", Tuple.Create(" compid=\"", 677), Tuple.Create("\"", 694)
, Tuple.Create(Tuple.Create("", 686), Tuple.Create<System.Object, System.Int32>(item.Id
, 686), false)
);

WriteAttribute("interunittypeid", Tuple.Create(" interunittypeid=\"", 695), Tuple.Create("\"", 734)
, Tuple.Create(Tuple.Create("", 713), Tuple.Create<System.Object, System.Int32>(item.InterunitTypeId
, 713), false)
);

WriteAttribute("interunitname", Tuple.Create(" interunitname=\"", 735), Tuple.Create("\"", 770)
, Tuple.Create(Tuple.Create("", 751), Tuple.Create<System.Object, System.Int32>(item.InterunitName
, 751), false)
);

// The free-text ExtendProductName is passed here because, with no linked product, it is the name
// shown in the product cell below.
WriteAttribute("productname", Tuple.Create(" productname=\"", 771), Tuple.Create("\"", 808)
, Tuple.Create(Tuple.Create("", 785), Tuple.Create<System.Object, System.Int32>(item.ExtendProductName
, 785), false)
);

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"iconfont icon_wanshanfuwuchanpin QYH_wanshanfuwuchanpin\"");

WriteLiteral("></span>\r\n                    <span>完善产品</span>\r\n                </a>\r\n");

            
            #line 15 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("            ");

            
            #line 16 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
            // Deletion depends only on the flag and not on product state, so both links can appear
            // side by side.
            if (allowdelete)
            {

            
            #line default
            #line hidden
WriteLiteral("                <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" class=\"del-service-request\"");

// delid holds the same item.Id as compid and use_id, which ties the delete link to its details
// block.
WriteAttribute("delid", Tuple.Create(" delid=\"", 1112), Tuple.Create("\"", 1128)
, Tuple.Create(Tuple.Create("", 1120), Tuple.Create<System.Object, System.Int32>(item.Id
, 1120), false)
);

WriteLiteral(" style=\"color:#d81e06; padding-right:10px;\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"iconfont icon_shanchufuwudan QYH_shanchufuwudan\"");

WriteLiteral("></span>\r\n                    <span>删除服务单</span>\r\n                </a>\r\n");

            
            #line 20 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("\r\n        </div>\r\n");

WriteLiteral("        <div");

// use_type is the same constant for every item, and use_id holds item.Id, so the details blocks
// differ only by request id.
WriteLiteral(" use_type=\"1\"");

WriteAttribute("use_id", Tuple.Create(" use_id=\"", 1388), Tuple.Create("\"", 1405)
, Tuple.Create(Tuple.Create("", 1397), Tuple.Create<System.Object, System.Int32>(item.Id
, 1397), false)
);

WriteLiteral(" class=\"dg_userInfo\"");

WriteLiteral(">\r\n            <table");

WriteLiteral(" cellspacing=\"3\"");

WriteLiteral(" style=\"width:100%;\"");

WriteLiteral(" class=\"table-layout-wrap\"");

WriteLiteral(">\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">客户</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">\r\n                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

// The literal pieces (flag true) are written as they are, and the id piece is encoded; with
// InterunitTypeId 42 the handler becomes crm.Customer.DetailsCustomer('42','loadparent');.
WriteAttribute("onclick", Tuple.Create(" onclick=\"", 1690), Tuple.Create("\"", 1767)
, Tuple.Create(Tuple.Create("", 1700), Tuple.Create("crm.Customer.DetailsCustomer(\'", 1700), true)
, Tuple.Create(Tuple.Create("", 1730), Tuple.Create<System.Object, System.Int32>(item.InterunitTypeId
, 1730), false)
, Tuple.Create(Tuple.Create("", 1751), Tuple.Create("\',\'loadparent\');", 1751), true)
);

WriteLiteral(">");

            
            #line 29 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                                                                                    // The customer name is encoded by Write, so markup
                                                                                                                    // in the name shows as text.
                                                                                                                    Write(item.InterunitName);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">客户地址</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">");

            
            #line 32 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                      Write(item.InterunitAddress);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">联系人</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">\r\n                        <a");

WriteLiteral(" href=\"javascript:void(0)\"");

// This is built like the customer link above but uses LinkManTypeId and calls DetailLinkman; for
// example, id 7 gives crm.Customer.DetailLinkman('7','loadparent');.
WriteAttribute("onclick", Tuple.Create(" onclick=\"", 2156), Tuple.Create("\"", 2229)
, Tuple.Create(Tuple.Create("", 2166), Tuple.Create("crm.Customer.DetailLinkman(\'", 2166), true)
, Tuple.Create(Tuple.Create("", 2194), Tuple.Create<System.Object, System.Int32>(item.LinkManTypeId
, 2194), false)
, Tuple.Create(Tuple.Create("", 2213), Tuple.Create("\',\'loadparent\');", 2213), true)
);

WriteLiteral(">");

            
            #line 35 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                                                                                    Write(item.LinkManName);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                    </td>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">联系人手机</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">");

            
            #line 38 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                      Write(item.LinkManMobie);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">问题分类</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">");

            
            #line 41 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                      Write(item.QuestionStyleName);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">定位地址</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">");

            
            #line 43 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                      Write(item.Address);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">产品</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

// Gives each product cell an id that is distinct per request; for example, Id 17 yields
// productName_17.
WriteAttribute("id", Tuple.Create(" id=\"", 2860), Tuple.Create("\"", 2907)
, Tuple.Create(Tuple.Create("", 2865), Tuple.Create<System.Object, System.Int32>(string.Format("productName_{0}", item.Id)
, 2865), false)
);

WriteLiteral(">");

            
            #line 46 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                                                                                    // The choice here matches the product link
                                                                                                                    // condition: with product id 0 the free-text
                                                                                                                    // ExtendProductName is shown, otherwise the linked
                                                                                                                    // ProductName.
                                                                                                                    Write(item.InterunitProductId==0? item.ExtendProductName : item.ProductName);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">服务部门</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(">");

            
            #line 48 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                      Write(item.DepartmentName);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">服务处理人</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

// The handler and description rows span the three remaining columns of the four-column layout used
// by the rows above.
WriteLiteral(" colspan=\"3\"");

WriteLiteral(">");

            
            #line 51 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                               Write(item.ExcutorName);

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n                <tr>\r\n                    <td");

WriteLiteral(" class=\"details-th\"");

WriteLiteral(">描述</td>\r\n                    <td");

WriteLiteral(" class=\"details-tdcontent\"");

WriteLiteral(" colspan=\"3\"");

WriteLiteral(">");

            
            #line 54 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
                                                               // The description is encoded first, then passed
                                                               // through LineToBR, and the result is written raw;
                                                               // encoding before the raw write escapes markup typed
                                                               // into the description, while keeping whatever
                                                               // LineToBR adds unescaped.
                                                               Write(Html.Raw(ZalvoLio.Common.Util.StringExt.LineToBR(Html.Encode(item.QuestionDescription))));

            
            #line default
            #line hidden
WriteLiteral("</td>\r\n                </tr>\r\n            </table>\r\n\r\n");

            
            #line 57 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
        // RenderPartial writes straight to the output at this point, so the attachment list sits
        // after the table inside the details div.
        Html.RenderPartial("AnnexListView", item.AnnexList);

            
            #line default
            #line hidden
// This closes the details block opened with use_type, ending one request's output before the loop
// moves to the next item.
WriteLiteral("\r\n\r\n        </div>\r\n");

            
            #line 62 "..\..\Views\Plug_QYHInterunitCircle\DistributionGenerate.cshtml"
        }
    }

            
            #line default
            #line hidden
        }
    }
}

#pragma warning restore 1591
