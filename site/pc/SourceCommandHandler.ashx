<%@ WebHandler Language="C#" Class="SourceCommandHandler" %>
