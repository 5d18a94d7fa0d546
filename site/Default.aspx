<%@ Page Language="C#" Inherits="Talbenor.Web.UI.Controls.WebMapLayersPage" MapID="map" %>
<%@ Register TagPrefix="ol" Namespace="Talbenor.Web.UI.OpenLayers" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="olc" Namespace="Talbenor.Web.UI.Controls.OpenLayers" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="tal" Namespace="Talbenor.Web.UI.Controls" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="menu" Namespace="Talbenor.Web.UI.Controls.Menu" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="dlg" Namespace="Talbenor.Web.UI.Controls.Dialog" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="btn" Namespace="Talbenor.Web.UI.Controls.Button" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="search" Namespace="Talbenor.Web.UI.Controls.Search" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="sec" Namespace="Talbenor.Web.UI.Controls.Security" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="foot" Namespace="Talbenor.Web.UI.Controls.Footer" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="bms" Namespace="Talbenor.Web.UI.Controls.BaseMapSwitcher" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="fmn" Namespace="Talbenor.Web.UI.FindMyNearest" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="gaz" Namespace="Talbenor.Web.UI.GazetteerControl" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="rep" Namespace="Talbenor.Web.UI.Reporting" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="ga" Namespace="Talbenor.Web.UI.GoogleAnalytics" Assembly="Talbenor.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Map</title>
</head>
<body>
    <form id="form1" runat="server">
        <sec:CurrentlyLoggedInControl ID="currentUser" runat="server" />
        <tal:HeaderControlContainer ID="header" runat="server" MapId="map" />
        <search:QuickSearch ID="quickSearch" runat="server" MapId="map" MenuId="menu" DialogControllerID="dialogs" />
        <menu:Menu ID="menu" runat="server" MapId="map" DialogControllerID="dialogs">
            <menu:MenuItem ID="layersMenuItem" runat="server" Text="Layers" DialogID="layersDialog" />
            <menu:MenuItem ID="bookmarksMenuItem" runat="server" Text="Bookmarks" DialogID="bookmarksDialog" />
            <menu:MenuItem ID="drawingMenuItem" runat="server" Text="Draw" DialogID="drawingDialog" />
            <menu:MeasureMenuItem ID="measureMenuItem" runat="server" Text="Measure" DialogID="measureDialog" />
            <menu:MenuItem ID="printMenuItem" runat="server" Text="Print" DialogID="printDialog" />
            <menu:MenuItem ID="shareMenuItem" runat="server" Text="Share" DialogID="shareDialog" />
            <menu:LinkMenuItem ID="adminMenuItem" runat="server" Text="Admin" Url="Admin.aspx" />
        </menu:Menu>
        <ol:Map ID="map" runat="server" />
        <olc:HomeButton ID="homeButton" runat="server" />
        <olc:GeoLocateButton ID="geoLocateButton" runat="server" MapId="map" />
        <bms:BaseMapSwitcher ID="baseMapSwitcher" runat="server" />
        <tal:FrontPageControl ID="frontPage" runat="server" MapId="map" />
        <dlg:DialogController ID="dialogs" runat="server" MapId="map" MenuId="menu" FooterId="footer">
            <dlg:LayersDialog ID="layersDialog" runat="server" MapId="map" />
            <dlg:BookmarksDialog ID="bookmarksDialog" runat="server" MapId="map" />
            <dlg:DrawingDialog ID="drawingDialog" runat="server" MapId="map" />
            <dlg:MeasureDialog ID="measureDialog" runat="server" MapId="map" />
            <dlg:LocalKnowledgeDialog ID="localKnowledgeDialog" runat="server" MapId="map" />
            <dlg:ReportItDialog ID="reportItDialog" runat="server" MapId="map" />
            <dlg:SearchByAreaDialog ID="searchByAreaDialog" runat="server" MapId="map" />
            <dlg:SettingsDialog ID="settingsDialog" runat="server" MapId="map" />
            <dlg:ShareDialog ID="shareDialog" runat="server" MapId="map" />
            <dlg:ZoomToCoordinateDialog ID="zoomToCoordinateDialog" runat="server" MapId="map" />
            <dlg:SelectMapDialog ID="selectMapDialog" runat="server" MapId="map" />
            <dlg:LoginDialog ID="loginDialog" runat="server" MapId="map" />
            <dlg:ChangePasswordDialog ID="changePasswordDialog" runat="server" MapId="map" />
            <dlg:ForgottenPasswordDialog ID="forgottenPasswordDialog" runat="server" MapId="map" />
            <dlg:ResetPasswordDialog ID="resetPasswordDialog" runat="server" MapId="map" />
            <dlg:UserAccountDialog ID="userAccountDialog" runat="server" MapId="map" />
        </dlg:DialogController>
        <tal:PrintUI ID="printUI" runat="server" MapId="map" />
        <tal:ImageCreator ID="imageCreator" runat="server" />
        <fmn:FMNControl ID="FMN" runat="server" AssociatedMapID="map" ConnectorClass="Talbenor.Web.UI.FindMyNearest.PostGISFMNConnector, Talbenor.Web.UI" />
        <fmn:AboutPropertyControl ID="AMP" runat="server" AssociatedMapID="map" ConnectorClass="Talbenor.Web.UI.FindMyNearest.PostGISFMNConnector, Talbenor.Web.UI" />
        <gaz:GazetteerControl ID="gazetteer" runat="server" />
        <rep:ReportControl ID="reportControl" runat="server" AssociatedMapID="map" />
        <tal:CookiePolicy ID="cookiePolicy" runat="server" />
        <foot:Footer ID="footer" runat="server" />
        <ga:GoogleAnalytics ID="googleAnalytics" runat="server" />
    </form>
</body>
</html>
