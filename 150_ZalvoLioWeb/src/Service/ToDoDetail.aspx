<%@ Page Language="C#" Inherits="ZalvoLio.Web.Service.ToDoDetail" %>
<!DOCTYPE html>
<html>
<body>
    <a href="<%= linkPage %>"><%= linkPage %></a>
</body>
</html>
