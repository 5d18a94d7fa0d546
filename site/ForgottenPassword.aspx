<%@ Page Language="C#" %>
<%@ Register TagPrefix="dlg" Namespace="Talbenor.Web.UI.Controls.Dialog" Assembly="Talbenor.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Forgotten password</title></head>
<body>
    <form id="form1" runat="server">
        <dlg:ForgottenPasswordDialog ID="forgottenPasswordDialog" runat="server" />
    </form>
</body>
</html>
