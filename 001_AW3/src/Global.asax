<%@ Application Codebehind="Global.asax.cs" Inherits="AW3.WebApiApplication" Language="C#" %>
