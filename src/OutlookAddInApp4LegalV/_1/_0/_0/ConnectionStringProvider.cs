namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Resolves the hosted app URL used by the add-in.
    /// </summary>
    public static class ConnectionStringProvider
    {
        public static string jalreTec_instance_URL = "";
        public static string defaultAppURL = "https://outlook.legacy-host.example";
        public static string newDefaultAppURL = "https://outlook.hosted-app.example";

        /// <summary>
        /// A blank or whitespace-only value gives the new default, and the legacy default also
        /// becomes the new default. Any other value is returned unchanged.
        /// </summary>
        public static string GetConnectionString()
        {
            string configuredUrl = XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "HostedAppURL", false);
            bool hasValue = !string.IsNullOrEmpty(configuredUrl) && !string.IsNullOrWhiteSpace(configuredUrl);
            bool isCustom = configuredUrl != defaultAppURL && configuredUrl != newDefaultAppURL;

            if (!hasValue)
            {
                return newDefaultAppURL;
            }

            if (isCustom)
            {
                return configuredUrl;
            }

            // The legacy default moves to the new default
            if (configuredUrl == defaultAppURL)
            {
                return newDefaultAppURL;
            }

            // Reached only when the config already holds the new default.
            return configuredUrl;
        }
    }
}
