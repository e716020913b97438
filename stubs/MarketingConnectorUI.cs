// Stand-in for the marketing connector framework's admin UI: the page base that hands the connector
// to its settings control, and the control base that keeps the Save and Edit buttons.
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Framework.Localization;

namespace Episerver.Marketing.Connector.Framework.UI
{
    public class MarketingConnectorWebFormBase<TControl, TConnector> : Page
        where TControl : MarketingConnectorSettingsControl
        where TConnector : IMarketingConnector, new()
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The CMS names the connector instance; here the "instance" query parameter does.
            var connector = new TConnector();
            Guid.TryParse(Request.QueryString["instance"], out var instanceId);
            connector.InstanceId = instanceId;
            var stored = new MarketingConnectorManager().GetConnectorCredentials(connector.Id.ToString(), instanceId.ToString());
            if (stored != null)
                connector.Name = stored.ConnectorName;
            FindSettingsControl(this).Connector = connector;
        }

        private static TControl FindSettingsControl(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                var found = child as TControl ?? FindSettingsControl(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public abstract class MarketingConnectorSettingsControl : UserControl
    {
        protected TextBox uxConnectorName;
        protected HtmlGenericControl pErrorMessage;
        protected HtmlGenericControl pStatusMessage;
        protected Button btnSave;
        protected Button btnEdit;

        public IMarketingConnector Connector { get; set; }

        public abstract void EnableForm(bool enabled);

        protected override void OnLoad(EventArgs e)
        {
            // Stored credentials open locked with Edit showing; with none the form is open with Save.
            if (!IsPostBack)
            {
                bool stored = new MarketingConnectorManager().GetConnectorCredentials(Connector.Id.ToString(), Connector.InstanceId.ToString()) != null;
                EnableForm(!stored);
                SetButtonStates(stored, !stored, stored);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Locks the form after a successful save.
        /// </summary>
        public void SaveClick()
        {
            EnableForm(false);
        }

        public virtual void EditClick(object sender, EventArgs e)
        {
            EnableForm(true);
            SetButtonStates(false, true, false);
        }

        /// <summary>
        /// Shows or hides the Edit and Save buttons; the last flag lets Edit be clicked.
        /// </summary>
        public void SetButtonStates(bool editVisible, bool saveVisible, bool editEnabled)
        {
            btnEdit.Visible = editVisible;
            btnSave.Visible = saveVisible;
            btnEdit.Enabled = editEnabled;
        }

        /// <summary>
        /// Refuses a name that another stored connector instance already uses.
        /// </summary>
        public bool IsConnectorNameValid(string name, ref bool valid, ref string message)
        {
            foreach (var credentials in MarketingConnectorManager.All)
            {
                bool other = credentials.ConnectorId != Connector.Id || credentials.ConnectorInstanceId != Connector.InstanceId;
                if (other && string.Equals(credentials.ConnectorName.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    valid = false;
                    message = LocalizationService.Current.GetString("/episerver/marketing/connectors/common/nameinuse");
                    return false;
                }
            }
            return true;
        }
    }
}
