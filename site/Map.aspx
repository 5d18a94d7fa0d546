<%@ Page Language="C#" %>
<%-- The map page under the name the code links to (Map.aspx?mapName=...): Default.aspx, with the same query. --%>
<% Server.Transfer("Default.aspx", true); %>
