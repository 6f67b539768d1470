<%@ WebHandler Language="C#" Class="bodymap" %>
