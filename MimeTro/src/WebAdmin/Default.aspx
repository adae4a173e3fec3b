<%@ Page Language="C#" AutoEventWireup="true" Inherits="MimeTro.WebAdmin.Default" %>
<%@ Register TagPrefix="kts" TagName="EmailNotifications" Src="~/WebAdmin/EmailNotificationsUserControl.ascx" %>
<%@ Register TagPrefix="kts" TagName="ProductKey" Src="~/ChangeProductKeyUserControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Kestrel Transfer Services Administration</title></head>
<body>
<form id="form1" runat="server">
<kts:EmailNotifications ID="EmailNotificationsUserControl1" runat="server" />
<kts:ProductKey ID="ChangeProductKeyUserControl1" runat="server" />
</form>
</body>
</html>
