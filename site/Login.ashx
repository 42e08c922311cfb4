<%@ WebHandler Language="C#" Class="LoginCommandHandler" %>
