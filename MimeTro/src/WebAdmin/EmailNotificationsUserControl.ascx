<%@ Control Language="C#" AutoEventWireup="true" Inherits="MimeTro.WebAdmin.EmailNotificationsUserControl" %>
<h2>E-mail Notifications</h2>
<asp:CheckBox ID="NotifyCheckBox" runat="server" Text="Notify by e-mail when a file is uploaded" /><br />
E-mail address <asp:TextBox ID="NotificationEMailAddressTextBox" runat="server" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="NotificationEMailAddressTextBox"
    ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail address." Text="*" />
<asp:CustomValidator ID="CustomValidator1" runat="server" ControlToValidate="NotificationEMailAddressTextBox" ValidateEmptyText="true"
    OnServerValidate="CustomValidator1_ServerValidate" ErrorMessage="Please enter the e-mail address to notify." Text="*" /><br />
SMTP server <asp:TextBox ID="SMTPServerTextBox" runat="server" /><br />
<asp:Button ID="SaveEmailNotificationButton" runat="server" Text="Save" OnClick="SaveEmailNotificationButton_Click" />
<asp:Label ID="FeedbackLabel" runat="server" Visible="false" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
