<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<body><%= Server.HtmlEncode(Request.QueryString["State"]) %></body>
</html>
