using System;

namespace Episerver.Marketing.Connector.Eloqua.Common.Exceptions
{
    /// <summary>
    /// Thrown when the connector's settings are incomplete or wrong.
    /// </summary>
    public class ConfigurationInvalidException : Exception
    {
        public ConfigurationInvalidException(string message) : base(message) { }
    }
}
