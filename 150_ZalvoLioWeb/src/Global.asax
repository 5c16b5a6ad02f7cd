<%@ Application Codebehind="Global.asax.cs" Inherits="ZalvoLio.Web.MvcApplication" Language="C#" %>
