<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <p>Sorry, something went wrong. <a href="Default.aspx">Back to the map</a></p>
</body>
</html>
