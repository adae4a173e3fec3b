<%@ WebService Language="C#" Class="MimeTro.TransferService" %>
