<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.TableTextboxTest" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
