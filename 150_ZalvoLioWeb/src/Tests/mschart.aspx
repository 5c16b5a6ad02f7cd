<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.mschart" %>
<%@ Register Assembly="System.Web.DataVisualization, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="asp" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
    <asp:Chart ID="Chart1" runat="server"></asp:Chart>
</form>
</body>
</html>
