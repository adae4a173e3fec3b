<%@ Control Language="C#" AutoEventWireup="true" Inherits="MimeTro.Drop.UpFolderUserControl" %>
<div class="up"><asp:LinkButton ID="UpLinkButton" runat="server" Text="Up" /></div>
