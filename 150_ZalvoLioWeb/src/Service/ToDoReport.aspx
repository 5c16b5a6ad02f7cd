<%@ Page Language="C#" Inherits="ZalvoLio.Web.Service.ToDoReport" %>
<!DOCTYPE html>
<html>
<body>
    <a href="<%= linkPage %>"><%= linkPage %></a>
</body>
</html>
