<%@ Control Language="C#" AutoEventWireup="true" Inherits="MimeTro.Drop.DropFolderUserControl" %>
<div class="folder">[folder] <asp:LinkButton ID="FolderNameLinkButton" runat="server" /></div>
