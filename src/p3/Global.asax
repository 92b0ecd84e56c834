<%@ Application Codebehind="Global.asax.cs" Inherits="p3.MvcApplication" Language="C#" %>
