<%@ WebHandler Language="C#" Class="SourceListCommandHandler" %>
