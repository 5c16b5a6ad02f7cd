<%@ WebHandler Language="C#" Class="ZalvoLio.Web.Handlers.AnnexUploadHandler" %>
