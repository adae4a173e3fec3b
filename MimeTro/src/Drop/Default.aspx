<%@ Page Language="C#" AutoEventWireup="true" Inherits="MimeTro.Drop.Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Kestrel Transfer Services Drop Directory</title></head>
<body>
<form id="form1" runat="server">
<h1><asp:Label ID="HeadingLabel" runat="server" Text="Welcome to Kestrel Transfer Services Drop Directory" /></h1>
<asp:Panel ID="FilesandFoldersPanel" runat="server" />
</form>
</body>
</html>
