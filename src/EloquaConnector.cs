/*
 * The Eloqua connector. TestCredentials signs in to Eloqua's login service with the stored fields,
 * by basic authentication or, with a client id and secret, by an OAuth2 password grant whose
 * tokens are kept until ClearRemoteTokens drops them. The service's address is the EloquaLoginUrl
 * setting of the site's web.config, or Eloqua's own without it.
 */
using Episerver.Marketing.Connector.Framework;
using Episerver.Marketing.Connector.Framework.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Episerver.Marketing.Connector.Eloqua
{
    /// <summary>
    /// Marketing Automation connector for Eloqua.
    /// </summary>
    public class EloquaConnector : IMarketingConnector
    {
        /// <summary>
        /// Tokens of OAuth2 sign-ins, by client id and user.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, object>> tokens = new ConcurrentDictionary<string, Dictionary<string, object>>();

        public Guid Id { get; } = new Guid("3e6f0c52-8a1d-4b7e-9c2f-5d4a1b8e7f60");
        public Guid InstanceId { get; set; }
        public string Name { get; set; } = "Eloqua";

        /// <summary>
        /// Signs in with the fields UserName, Password, CompanyName and, for OAuth2, ClientId and
        /// ClientSecret. True when the login service accepts them, false when it refuses them.
        /// </summary>
        public bool TestCredentials(ConnectorCredentials credentials)
        {
            var fields = credentials.CredentialFields;
            string user = fields["CompanyName"] + "\\" + fields["UserName"];
            bool oauth = fields.ContainsKey("ClientId") && fields.ContainsKey("ClientSecret");
            HttpWebRequest request;
            if (oauth)
            {
                request = CreateRequest("/auth/oauth2/token", fields["ClientId"] + ":" + fields["ClientSecret"]);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes("grant_type=password&username=" + Uri.EscapeDataString(user) + "&password=" + Uri.EscapeDataString((string)fields["Password"]));
                using (var stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            else
            {
                request = CreateRequest("/id", user + ":" + fields["Password"]);
            }

            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string answer = reader.ReadToEnd();
                    if (oauth)
                        tokens[TokenKey(fields)] = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse refused
                && (refused.StatusCode == HttpStatusCode.Unauthorized || refused.StatusCode == HttpStatusCode.BadRequest))
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the tokens kept for these credentials, so that the next sign-in starts afresh.
        /// </summary>
        public void ClearRemoteTokens(Dictionary<string, object> credentialFields)
        {
            tokens.TryRemove(TokenKey(credentialFields), out _);
        }

        private static string TokenKey(Dictionary<string, object> fields)
        {
            fields.TryGetValue("ClientId", out var clientId);
            return clientId + "|" + fields["CompanyName"] + "\\" + fields["UserName"];
        }

        private static HttpWebRequest CreateRequest(string path, string basicCredentials)
        {
            string loginUrl = ConfigurationManager.AppSettings["EloquaLoginUrl"] ?? "https://login.eloqua.com";
            var request = (HttpWebRequest)WebRequest.Create(loginUrl.TrimEnd('/') + path);
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(basicCredentials));
            return request;
        }
    }
}
