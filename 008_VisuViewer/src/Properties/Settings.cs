namespace VisuViewer.Properties
{
    /// <summary>
    /// Kept in the user's configuration file; the defaults apply until one is saved there.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Port of the web server that serves the package's folder.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8080")]
        public int HttpPort
        {
            get
            {
                return ((int)(this["HttpPort"]));
            }
            set
            {
                this["HttpPort"] = value;
            }
        }
    }
}
