<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Map not found</title></head>
<body>
    <p>There is no map called <%= Server.HtmlEncode(Request.QueryString["MapName"] ?? "") %>.</p>
    <p><a href="Default.aspx">The default map</a></p>
</body>
</html>
