<%@ Control Language="C#" Inherits="Episerver.Marketing.Connector.Eloqua.Views.Admin.SettingsControl" %>
<script type="text/javascript">
    // Shows the OAuth2 block and enables its inputs and required markers when the box is ticked.
    function onCBClick(divId, checkboxId, clientIdBoxId, clientSecretBoxId, clientIdMarkerId, clientSecretMarkerId) {
        var enabled = document.getElementById(checkboxId).checked;
        document.getElementById(divId).style.display = enabled ? "" : "none";
        document.getElementById(clientIdBoxId).disabled = !enabled;
        document.getElementById(clientSecretBoxId).disabled = !enabled;
        document.getElementById(clientIdMarkerId).style.display = enabled ? "" : "none";
        document.getElementById(clientSecretMarkerId).style.display = enabled ? "" : "none";
    }
</script>
<h2 id="controlDescription" runat="server"></h2>
<p>
    <asp:Label ID="lblConnectorName" runat="server" AssociatedControlID="uxConnectorName" />
    <asp:TextBox ID="uxConnectorName" runat="server" />
    <asp:Label ID="lblConnectorNameRequired" runat="server" Text="*" />
</p>
<p>
    <asp:Label ID="lblUserName" runat="server" AssociatedControlID="uxUserName" />
    <asp:TextBox ID="uxUserName" runat="server" />
    <asp:Label ID="uxUserNameRequired" runat="server" Text="*" />
</p>
<p>
    <asp:Label ID="lblPassword" runat="server" AssociatedControlID="uxPassword" />
    <asp:TextBox ID="uxPassword" runat="server" TextMode="Password" />
    <asp:Label ID="uxPasswordRequired" runat="server" Text="*" />
</p>
<p>
    <asp:Label ID="lblCompanyName" runat="server" AssociatedControlID="uxCompanyName" />
    <asp:TextBox ID="uxCompanyName" runat="server" />
    <asp:Label ID="uxCompanyNameRequired" runat="server" Text="*" />
</p>
<p><asp:CheckBox ID="cbEnableOAuth2" runat="server" /></p>
<div id="divOauth" runat="server">
    <p>
        <asp:Label ID="lblClientId" runat="server" AssociatedControlID="uxClientId" />
        <asp:TextBox ID="uxClientId" runat="server" />
        <asp:Label ID="uxClientIdRequired" runat="server" Text="*" />
    </p>
    <p>
        <asp:Label ID="lblClientSecret" runat="server" AssociatedControlID="uxClientSecret" />
        <asp:TextBox ID="uxClientSecret" runat="server" />
        <asp:Label ID="uxClientSecretRequired" runat="server" Text="*" />
    </p>
</div>
<p id="pErrorMessage" runat="server" visible="false"></p>
<p id="pStatusMessage" runat="server" visible="false"></p>
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveClick" />
<asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="EditClick" />
