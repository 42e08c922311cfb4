<%@ Page Language="C#" Inherits="Default" %>
