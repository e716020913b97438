<%@ Page Language="C#" Inherits="Episerver.Marketing.Connector.Eloqua.Views.Admin.Settings" %>
<%@ Register TagPrefix="eloqua" TagName="Settings" Src="SettingsControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Eloqua Connector</title></head>
<body>
    <form runat="server">
        <eloqua:Settings ID="connectorSettings" runat="server" />
    </form>
</body>
</html>
