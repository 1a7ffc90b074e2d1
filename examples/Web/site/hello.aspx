<%@ Page Language="C#" Inherits="Mirorel.Examples.Web.HelloPage" %>
