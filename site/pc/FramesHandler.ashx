<%@ WebHandler Language="C#" Class="FramesHandler" %>
