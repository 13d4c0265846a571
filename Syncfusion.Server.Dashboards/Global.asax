<%@ Application Codebehind="Global.asax.cs" Inherits="Syncfusion.Server.Dashboards.MvcApplication" Language="C#" %>
