<%@ WebService Language="C#" Class="LorneDor.Web.Service.DataServiceJson" %>
