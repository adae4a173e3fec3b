<%@ Control Language="C#" AutoEventWireup="true" Inherits="MimeTro.ChangeProductKeyUserControl" %>
<h2>Product Key</h2>
<asp:Label ID="ThankYouLabel" runat="server" />
<div id="LicenseTextDIV" runat="server"></div>
Product Key <asp:TextBox ID="ProductKeyTextBox" runat="server" />
<asp:Button ID="SaveButton" runat="server" Text="Update Key" CausesValidation="false" OnClick="SaveButton_Click" />
<asp:Label ID="FeedbackLabel" runat="server" Visible="false" />
