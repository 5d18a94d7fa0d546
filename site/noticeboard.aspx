<%@ Page Language="C#" %>
<%@ Register TagPrefix="nb" Namespace="Talbenor.Web.UI.Controls.NoticeBoard" Assembly="Talbenor.Web.UI" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Notice board</title></head>
<body>
    <form id="form1" runat="server">
        <nb:NoticeBoardQuickSearch ID="noticeBoardSearch" runat="server" />
        <nb:NoticeBoardCurrentLocation ID="currentLocation" runat="server" />
        <nb:NoticeBoardControl ID="noticeBoard" runat="server" />
        <nb:MobileSearchDialog ID="mobileSearch" runat="server" />
    </form>
</body>
</html>
