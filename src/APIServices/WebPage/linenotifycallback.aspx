<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="linenotifycallback.aspx.cs" Inherits="LineNotifyCallback" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <dx:ASPxTextBox ID="ASPxTextBox1" runat="server" />
        <dx:ASPxTextBox ID="ASPxTextBox2" runat="server" />
        <dx:ASPxTextBox ID="ASPxTextBox3" runat="server" />
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:NEWPMSEntities %>" ProviderName="Npgsql"
            SelectCommand='INSERT INTO "LINE_tokendoc" (authorize_code, access_token, "Client_ID", "CREATE_ID", "CREATE_DT") VALUES (@authorize_code, @access_token, @Client_ID, @CREATE_ID, now()) RETURNING *' />
    </form>
</body>
</html>
