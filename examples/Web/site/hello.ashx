<%@ WebHandler Language="C#" Class="Mirorel.Examples.Web.HelloHandler" %>
