namespace SytaBex.ClientAPI.Utility
{
    /// <summary>
    /// Representation of configuration settings for the SytaBex API client, these can be
    /// overriden at runtime in the PrepareFromIntegrationMessage method.
    /// </summary>
    public class ClientConfigurationOptions
    {
        public enum TokenOption
        {
            UserToken,
            IntegrationToken,
            None
        }

        /// <summary>
        /// Ignore is the first member and so the default value. New options ignore nulls in both
        /// directions unless a property is set to Include.
        /// </summary>
        public enum NullValueHandling
        {
            Ignore,
            Include
        }

        public string OverrideBasePath { get; set; }

        /// <summary>
        /// Defaults to the integration token, which needs IntegrationId to be set.
        /// </summary>
        public TokenOption TokenToUse { get; set; } = ClientConfigurationOptions.TokenOption.IntegrationToken;

        public string IntegrationId { get; set; }

        public NullValueHandling NullValueHandlingValueGet { get; set; }
        public NullValueHandling NullValueHandlingValuePost { get; set; }
    }
}
