<%@ Page Language="C#" Inherits="Talbenor.Web.UI.Controls.Admin.AdminPage" MapID="map" %>
<%@ Register TagPrefix="ol" Namespace="Talbenor.Web.UI.OpenLayers" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="menu" Namespace="Talbenor.Web.UI.Controls.Menu" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="amenu" Namespace="Talbenor.Web.UI.Controls.Admin.Menu" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="dlg" Namespace="Talbenor.Web.UI.Controls.Dialog" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="adlg" Namespace="Talbenor.Web.UI.Controls.Admin.Dialogs" Assembly="Talbenor.Web.UI" %>
<%@ Register TagPrefix="foot" Namespace="Talbenor.Web.UI.Controls.Footer" Assembly="Talbenor.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Map administration</title>
</head>
<body>
    <form id="form1" runat="server">
        <menu:Menu ID="menu" runat="server" MapId="map" DialogControllerID="dialogs" AdminMenu="true">
            <amenu:SelectMapsSubMenu ID="selectMapsSubMenu" runat="server" Text="Maps" />
            <amenu:GeneralSettingsMenuItem ID="generalSettingsMenuItem" runat="server" Text="Settings" />
            <amenu:ManageUsersMenuItem ID="manageUsersMenuItem" runat="server" Text="Users" />
            <amenu:UserMenuItem ID="userMenuItem" runat="server" Text="User permissions" />
            <amenu:RoleMenuItem ID="roleMenuItem" runat="server" Text="Group permissions" />
        </menu:Menu>
        <ol:Map ID="map" runat="server" />
        <dlg:DialogController ID="dialogs" runat="server" MapId="map" MenuId="menu" FooterId="footer" AdminDialogController="true">
            <adlg:AddAdditionalLayersDialog ID="addAdditionalLayersDialog" runat="server" />
            <adlg:AddDatabaseConnectionsDialog ID="addDatabaseConnectionsDialog" runat="server" />
            <adlg:AddLocalKnowledgeDialog ID="addLocalKnowledgeDialog" runat="server" />
            <adlg:AddTemplateDialog ID="addTemplateDialog" runat="server" />
            <adlg:AppSettingsDialog ID="appSettingsDialog" runat="server" />
            <adlg:EditFrontInfoPageDialog ID="editFrontInfoPageDialog" runat="server" />
            <adlg:ManageWatermarksDialog ID="manageWatermarksDialog" runat="server" PreviewHeaderText="Preview" NameHeaderText="Name"
                WidthHeaderText="Width" HeightHeaderText="Height" UpdateButtonText="Update" DeleteButtonText="Remove"
                ConfirmTitleText="Remove watermark" ConfirmMessage="Are you sure you want to remove this watermark?"
                ConfirmOkButtonText="Yes" ConfirmCancelButtonText="Cancel" />
            <adlg:WatermarkUploadDialog ID="watermarkUploadDialog" runat="server" AddButtonText="Add files..."
                StartUploadButtonText="Start upload" CancelUploadButtonText="Cancel upload" />
            <adlg:AddLayersDialog ID="addLayersDialog" runat="server" />
            <adlg:AddMapsDialog ID="addMapsDialog" runat="server" />
            <adlg:AdminBookmarksDialog ID="adminBookmarksDialog" runat="server" />
            <adlg:CreateUserDialog ID="createUserDialog" runat="server" />
            <adlg:DrawingStylesDialog ID="drawingStylesDialog" runat="server" />
            <adlg:ExtentsDialog ID="extentsDialog" runat="server" />
            <adlg:FileUploadDialog ID="fileUploadDialog" runat="server" AddButtonText="Add files..."
                StartUploadButtonText="Start upload" CancelUploadButtonText="Cancel upload" />
            <adlg:GeneralMapSettingsDialog ID="generalMapSettingsDialog" runat="server" />
            <adlg:GroupsDialog ID="groupsDialog" runat="server" />
            <adlg:InitialLocationDialog ID="initialLocationDialog" runat="server" />
            <adlg:ManageAdditionalLayersDialog ID="manageAdditionalLayersDialog" runat="server" />
            <adlg:ManageCRSDialog ID="manageCRSDialog" runat="server" />
            <adlg:ManageDatabaseConnectionsDialog ID="manageDatabaseConnectionsDialog" runat="server" />
            <adlg:ManageImageUploadsDialog ID="manageImageUploadsDialog" runat="server" PreviewHeaderText="Preview" NameHeaderText="Name"
                WidthHeaderText="Width" HeightHeaderText="Height" OffsetXHeaderText="Offset X" OffsetYHeaderText="Offset Y"
                ConfirmTitleText="Remove image" ConfirmMessage="Are you sure you want to remove this image?"
                ConfirmOkButtonText="Yes" ConfirmCancelButtonText="Cancel" />
            <adlg:ManageLayersDialog ID="manageLayersDialog" runat="server" />
            <adlg:ManageLocalKnowledgeDialog ID="manageLocalKnowledgeDialog" runat="server" />
            <adlg:ManageReportItDialog ID="manageReportItDialog" runat="server" />
            <adlg:ManageTemplatesDialog ID="manageTemplatesDialog" runat="server" />
            <adlg:ManageUsersDialog ID="manageUsersDialog" runat="server" />
            <adlg:NoticeBoardDialog ID="noticeBoardDialog" runat="server" />
            <adlg:ProxyDialog ID="proxyDialog" runat="server" />
            <adlg:RemoveMapDialog ID="removeMapDialog" runat="server" DeleteDialogTitle="Remove map"
                DeleteDialogText="Are you sure you want to remove this map?" DeleteDialogConfirmButtonText="Yes"
                DeleteDialogCancelButtonText="Cancel" />
            <adlg:ResolutionsDialog ID="resolutionsDialog" runat="server" />
            <adlg:SearchesDialog ID="searchesDialog" runat="server" />
            <adlg:SecurityDialog ID="securityDialog" runat="server" />
        </dlg:DialogController>
        <foot:Footer ID="footer" runat="server" />
    </form>
</body>
</html>
