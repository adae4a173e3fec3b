<%@ Control Language="C#" AutoEventWireup="true" Inherits="MimeTro.Drop.DropFileUserControl" %>
<div class="file"><asp:LinkButton ID="FileNameLinkButton" runat="server" />
<asp:Label ID="FileSizeLabel" runat="server" />
<asp:LinkButton ID="DownloadImageButton" runat="server" Text="Download" /></div>
