<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.formSerialize" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
    <asp:TextBox ID="TextBox1" runat="server" />
    <asp:TextBox ID="TextBox2" runat="server" />
    <asp:TextBox ID="TextBox3" runat="server" />
    <asp:ListBox ID="ListBox1" runat="server" />
    <asp:DropDownList ID="DropDownList1" runat="server" />
    <asp:CheckBoxList ID="CheckBoxList1" runat="server" />
    <asp:RadioButtonList ID="RadioButtonList1" runat="server" />
</form>
</body>
</html>
