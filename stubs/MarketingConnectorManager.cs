// Stand-in for the marketing connector framework: the connector type, its credentials and their
// store. The CMS keeps credentials in its database; here they last as long as the site runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Episerver.Marketing.Connector.Framework.Data;

namespace Episerver.Marketing.Connector.Framework.Data
{
    public class ConnectorCredentials
    {
        public string ConnectorName { get; set; }
        public Guid ConnectorId { get; set; }
        public Guid ConnectorInstanceId { get; set; }
        public Dictionary<string, object> CredentialFields { get; set; }
    }
}

namespace Episerver.Marketing.Connector.Framework
{
    public interface IMarketingConnector
    {
        Guid Id { get; }
        Guid InstanceId { get; set; }
        string Name { get; set; }
    }

    public class MarketingConnectorManager
    {
        private static readonly ConcurrentDictionary<string, ConnectorCredentials> store = new ConcurrentDictionary<string, ConnectorCredentials>();

        internal static IEnumerable<ConnectorCredentials> All => store.Values;

        public ConnectorCredentials GetConnectorCredentials(string connectorId, string instanceId)
        {
            return store.TryGetValue(connectorId + "/" + instanceId, out var credentials) ? credentials : null;
        }

        public void SaveConnectorCredentials(ConnectorCredentials credentials)
        {
            store[credentials.ConnectorId + "/" + credentials.ConnectorInstanceId] = credentials;
        }
    }
}
