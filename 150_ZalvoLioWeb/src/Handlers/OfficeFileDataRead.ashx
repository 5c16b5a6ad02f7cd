<%@ WebHandler Language="C#" Class="ZalvoLio.Web.Handlers.OfficeFileDataRead" %>
