/*
 * Provides the admin form where the Eloqua connector's sign-in details are entered, tested and
 * stored. On every request Page_Load wires the OAuth2 checkbox to a client-side script, and
 * OnPreRender calls SetData to load stored credentials and localized label texts. SaveClick
 * validates through HasValidFields, rebuilds the credential dictionary, and saves only if the
 * connector's TestCredentials call passes. The currentCredentials field is shared: SetData fills
 * it from the store and SaveClick reuses or creates it. SetOauthControlStates keeps the client id
 * and secret boxes and their required markers in step with the checkbox.
 */
using EPiServer.Framework.Localization;
using EPiServer.PlugIn;
using Episerver.Marketing.Connector.Framework;
using Episerver.Marketing.Connector.Framework.Data;
using Episerver.Marketing.Connector.Framework.UI;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Episerver.Marketing.Connector.Eloqua.Views.Admin
{
    /// <summary>
    /// Connector's settings UI for Marketing Automation.
    /// </summary>
    [GuiPlugIn(
        Area = PlugInArea.AdminMenu | PlugInArea.AdminConfigMenu,
        DisplayName = "Eloqua Connector",
        UrlFromModuleFolder = "Views/Admin/Settings.aspx",
        LanguagePath = "/episerver/eloqua/admin"
    )]
    public class Settings : MarketingConnectorWebFormBase<SettingsControl, EloquaConnector> { }

    /// <summary>
    /// Code behind for the Connector configurations UI.
    /// </summary>
    public class SettingsControl : MarketingConnectorSettingsControl
    {
        /// <summary>
        /// Holds credentials loaded by SetData or built by SaveClick. It is null until one of them
        /// runs in the current request.
        /// </summary>
        private ConnectorCredentials currentCredentials = null;
        protected HtmlGenericControl controlDescription;
        protected Label lblConnectorName;
        protected Label lblConnectorNameRequired;
        protected Label lblUserName;
        protected TextBox uxUserName;
        protected Label uxUserNameRequired;
        protected Label lblPassword;
        protected TextBox uxPassword;
        protected Label uxPasswordRequired;
        protected Label lblCompanyName;
        protected TextBox uxCompanyName;
        protected Label uxCompanyNameRequired;
        protected CheckBox cbEnableOAuth2;
        protected HtmlGenericControl divOauth;
        protected Label lblClientId;
        protected TextBox uxClientId;
        protected Label uxClientIdRequired;
        protected Label lblClientSecret;
        protected TextBox uxClientSecret;
        protected Label uxClientSecretRequired;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //have to do this here because this is the last event that fires; all the rest of the page load events load the values on the
            //page and overwrite this.
            try
            {
                // A non-Eloqua or missing connector makes the cast null and SetData throw. Any
                // load failure is swallowed so the page still renders, with fields and labels left
                // as they are.
                this.SetData(Connector as EloquaConnector);
            }
            catch { }
        }

        /// <summary>
        /// Page Load event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Passes the client IDs of the OAuth block, checkbox, both text boxes and both
            // required markers to the page's onCBClick function. This lets the checkbox change
            // take effect in the browser without a postback.
            cbEnableOAuth2.InputAttributes["onchange"] = "onCBClick('" + divOauth.ClientID + "','" + cbEnableOAuth2.ClientID + "','" + uxClientId.ClientID + "','" + uxClientSecret.ClientID + "','" + uxClientIdRequired.ClientID + "','" + uxClientSecretRequired.ClientID + "');";
        }

        /// <summary>
        /// Save button clicked event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SaveClick(object sender, EventArgs e)
        {
            // Both messages are hidden first so that a failed validation shows only the required
            // markers, never a message left over from an earlier attempt.
            pErrorMessage.Visible = false;
            pStatusMessage.Visible = false;

            // When validation fails nothing else runs, and the markers set by HasValidFields show
            // the user which fields to fix.
            if (HasValidFields())
            {
                try
                {
                    var mktService = new MarketingConnectorManager();

                    // SetData runs only in OnPreRender, which comes after postback event handlers.
                    // On a normal save this is therefore still null, and a fresh object is built
                    // from the form.
                    if (currentCredentials == null)
                    {
                        currentCredentials = new ConnectorCredentials
                        {
                            ConnectorName = uxConnectorName.Text,
                            ConnectorId = Connector.Id,
                            ConnectorInstanceId = Connector.InstanceId,
                            CredentialFields = new Dictionary<string, object>()
                        };
                    }

                    // Clearing first stops Add from throwing on duplicate keys when the object is
                    // reused. It also drops ClientId and ClientSecret when OAuth2 is now off.
                    currentCredentials.CredentialFields.Clear();
                    currentCredentials.CredentialFields.Add("UserName", uxUserName.Text);
                    currentCredentials.CredentialFields.Add("Password", uxPassword.Text);
                    currentCredentials.CredentialFields.Add("CompanyName", uxCompanyName.Text);
                    if (cbEnableOAuth2.Checked)
                    {
                        // This check uses IsNullOrWhiteSpace, which is stricter than the
                        // IsNullOrEmpty check in HasValidFields. For example, a client id of " "
                        // passes validation but throws here, and the text ends up in the error
                        // paragraph.
                        if (!String.IsNullOrWhiteSpace(uxClientId.Text) && !String.IsNullOrWhiteSpace(uxClientSecret.Text))
                        {
                            currentCredentials.CredentialFields.Add("ClientId", uxClientId.Text);
                            currentCredentials.CredentialFields.Add("ClientSecret", uxClientSecret.Text);
                        }
                        else //throw exception
                        {
                            throw new Common.Exceptions.ConfigurationInvalidException("Invalid Credentials");
                        }
                    }
                    else
                    {
                        uxClientId.Text = ""; //clear out any data in these fields; they won't be accessible if the box is unchecked; reload state if page gets reloaded
                        uxClientSecret.Text = "";
                    }

                    //test to see if they can connect
                    var eloquaConnector = Connector as EloquaConnector;
                    // If the test returns false, nothing is saved and the error message says so.
                    if (eloquaConnector.TestCredentials(currentCredentials))
                    {
                        //If there is data that is unsaved, save it now
                        mktService.SaveConnectorCredentials(currentCredentials);

                        //if there is no inner html text and we try to set a style tag on visibility we will get a rendering error in the page
                        pStatusMessage.Visible = true;
                        pStatusMessage.InnerText = LocalizationService.Current.GetString("/episerver/eloqua/admin/savesuccessfully");
                        pStatusMessage.Attributes["class"] = "EP-systemMessage";
                        pStatusMessage.Style["display"] = "block";


                        // The heading is updated straight away with the new name, because SetData
                        // writes it only on a first, non-postback request.
                        controlDescription.InnerText = LocalizationService.Current.GetString("/episerver/eloqua/admin/controldescription") + " " + uxConnectorName.Text;

                        // This runs only after a successful test and save, and receives the same
                        // fields that were just stored.
                        eloquaConnector.ClearRemoteTokens(currentCredentials.CredentialFields);

                        base.SaveClick();
                        SetButtonStates(true, false, true);

                        // After a save the OAuth inputs are locked, matching the read-only state
                        // SetData sets up when stored credentials are first loaded.
                        SetOauthControlStates(false);
                    }
                    else
                    {
                        throw new Common.Exceptions.ConfigurationInvalidException("Invalid Credentials");
                    }
                }
                catch (Exception ex)
                {
                    //if there is no inner html text and we try to set a style tag on visibility we will get a rendering error in the page
                    string errorMessage = LocalizationService.Current.GetString("/episerver/eloqua/admin/error_saving_config"); //"Error saving connector configuration.";
                    // The exception message is appended directly after the localized text, with no
                    // separator between them.
                    pErrorMessage.InnerText = errorMessage + ex.Message;
                    pErrorMessage.Visible = true;
                    pErrorMessage.Style["display"] = "block";

                    // An exception thrown after the save, in ClearRemoteTokens or base.SaveClick,
                    // would otherwise leave the success message showing. In that case the
                    // credentials have already been stored.
                    pStatusMessage.Visible = false;
                    pStatusMessage.Style["display"] = "";

                    //we want to still enable the oauth controls in this case for userbility
                    SetOauthControlStates(true);
                }
            }
        }

        /// <summary>
        /// The main inputs are switched together. Client id and secret are left out because
        /// SetOauthControlStates controls them according to the checkbox.
        /// </summary>
        public override void EnableForm(bool enabled)
        {
            uxConnectorName.Enabled = enabled;
            uxUserName.Enabled = enabled;
            uxPassword.Enabled = enabled;
            uxCompanyName.Enabled = enabled;
            cbEnableOAuth2.Enabled = enabled;
        }

        public override void EditClick(object sender, EventArgs e)
        {
            base.EditClick(sender, e);

            // The OAuth inputs are reopened after the base edit handling, but only if the checkbox
            // is ticked; see SetOauthControlStates.
            SetOauthControlStates(true);
        }

        /// <summary>
        /// Validates an input value presence.
        /// </summary>
        /// <returns></returns>
        bool HasValidFields()
        {
            // Every field is checked rather than stopping at the first failure, so all missing
            // values are marked in one pass.
            bool valid = true;

            string requiredString = LocalizationService.Current.GetString("/episerver/marketing/connectors/common/required");
            string requiredStringFormatted = $"* {requiredString}";

            // Markers are reset to a plain asterisk so that a field fixed since the last attempt
            // loses its "Required" text.
            lblConnectorNameRequired.Text = "*";
            uxUserNameRequired.Text = "*";
            uxPasswordRequired.Text = "*";
            uxCompanyNameRequired.Text = "*";
            uxClientIdRequired.Text = "*";
            uxClientSecretRequired.Text = "*";

            // Trimming makes an input of only spaces count as empty for the four main fields.
            if (String.IsNullOrEmpty(uxConnectorName.Text.Trim()))
            {
                lblConnectorNameRequired.Text = requiredStringFormatted; //"Required";
                valid = false;
            }

            if (String.IsNullOrEmpty(uxUserName.Text.Trim()))
            {
                uxUserNameRequired.Text = requiredStringFormatted; //"Required";
                valid = false;
            }

            if (String.IsNullOrEmpty(uxPassword.Text.Trim()))
            {
                uxPasswordRequired.Text = requiredStringFormatted; //"Required";
                valid = false;
            }

            if (String.IsNullOrEmpty(uxCompanyName.Text.Trim()))
            {
                uxCompanyNameRequired.Text = requiredStringFormatted; //"Required";
                valid = false;
            }

            if (cbEnableOAuth2.Checked)
            {
                // There is no Trim here, so a value made only of spaces passes. SaveClick then
                // rejects it with an exception.
                if (String.IsNullOrEmpty(uxClientId.Text))
                {
                    uxClientIdRequired.Text = requiredStringFormatted; //"Required";
                    valid = false;
                }

                if (String.IsNullOrEmpty(uxClientSecret.Text))
                {
                    uxClientSecretRequired.Text = requiredStringFormatted; //"Required";
                    valid = false;
                }
            }
            string validationMessage = default;
            // The valid flag is passed by ref so the name check can fold its outcome into the
            // result. When the check fails, its message replaces the connector name marker,
            // including any "Required" text set above.
            if (!IsConnectorNameValid(uxConnectorName.Text, ref valid, ref validationMessage))
            {
                lblConnectorNameRequired.Text = validationMessage;
            }

            return valid;
        }

        /// <summary>
        /// Load the stored connector credentials into form fields
        /// </summary>
        private void SetData(EloquaConnector connector)
        {
            var mktService = new MarketingConnectorManager();

            // Ids are passed as strings. A null result means nothing has been stored yet for this
            // connector instance.
            currentCredentials = mktService.GetConnectorCredentials(connector.Id.ToString(), connector.InstanceId.ToString());

            if (currentCredentials != null)
            {
                // Fields are filled from the store only on the first request. On postbacks the
                // posted values are kept, so the user's edits are not overwritten.
                if (!Page.IsPostBack)
                {
                    uxConnectorName.Text = currentCredentials.ConnectorName;
                    controlDescription.InnerText = LocalizationService.Current.GetString("/episerver/eloqua/admin/controldescription") + " " + connector.Name;
                    // Each key is read only if present, and a missing key gives empty text. A
                    // stored value that is not a string becomes null through the as cast.
                    uxUserName.Text = currentCredentials.CredentialFields.ContainsKey("UserName") ? currentCredentials.CredentialFields["UserName"] as string : "";
                    uxPassword.Text = currentCredentials.CredentialFields.ContainsKey("Password") ? currentCredentials.CredentialFields["Password"] as string : "";
                    uxCompanyName.Text = currentCredentials.CredentialFields.ContainsKey("CompanyName") ? currentCredentials.CredentialFields["CompanyName"] as string : "";
                    uxClientId.Text = currentCredentials.CredentialFields.ContainsKey("ClientId") ? currentCredentials.CredentialFields["ClientId"] as string : "";
                    uxClientSecret.Text = currentCredentials.CredentialFields.ContainsKey("ClientSecret") ? currentCredentials.CredentialFields["ClientSecret"] as string : "";
                    // The box is ticked only when both id and secret are stored and non-blank. A
                    // stored id without a secret leaves it unticked.
                    if (!String.IsNullOrWhiteSpace(uxClientId.Text) && !String.IsNullOrWhiteSpace(uxClientSecret.Text))
                    {
                        //this control has data already; check the box
                        cbEnableOAuth2.Checked = true;
                    }
                    else
                    {
                        cbEnableOAuth2.Checked = false;
                    }

                    // Stored settings show the OAuth inputs disabled until Edit is clicked.
                    SetOauthControlStates(false);
                }
            }
            else //does not have data, default disabled
            {
                // With nothing stored, the checkbox follows whatever the text boxes currently
                // hold, and the inputs stay enabled for first-time entry.
                if (!String.IsNullOrWhiteSpace(uxClientId.Text) && !String.IsNullOrWhiteSpace(uxClientSecret.Text))
                {
                    //this control has data already; check the box
                    cbEnableOAuth2.Checked = true;
                }
                else
                {
                    cbEnableOAuth2.Checked = false;
                }

                SetOauthControlStates(true);
            }

            // Labels are set on every request, postbacks included, whichever branch ran above.
            lblUserName.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/usernamelbl");
            lblPassword.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/passwordlbl");
            lblCompanyName.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/companynamelbl");
            lblClientId.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/clientidlbl");
            lblClientSecret.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/clientsecretlbl");
            lblConnectorName.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/connectornamelbl");
            cbEnableOAuth2.Text = LocalizationService.Current.GetString("/episerver/eloqua/admin/enableoauth2");
        }

        /// <summary>
        /// The enable argument counts only when the box is ticked. An unticked box always disables
        /// both inputs and hides their markers. For example, calling SetOauthControlStates(true)
        /// with the box unticked still disables both inputs.
        /// </summary>
        private void SetOauthControlStates(bool enable = true)
        {
            if (cbEnableOAuth2.Checked)
            {
                uxClientId.Enabled = enable;
                uxClientSecret.Enabled = enable;
                // Removing the display style lets the required markers show again after an earlier
                // call hid them.
                uxClientIdRequired.Style.Remove(HtmlTextWriterStyle.Display);
                uxClientSecretRequired.Style.Remove(HtmlTextWriterStyle.Display);
            }

            else
            {
                uxClientId.Enabled = false;
                uxClientSecret.Enabled = false;

                //no style will display text as required; add, then remove like this
                uxClientIdRequired.Style.Add(HtmlTextWriterStyle.Display, "none");
                uxClientSecretRequired.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
        }
    }
}
