namespace CardReader.Properties
{
    /// <summary>
    /// User settings of the program (user.config); ComPort is read by the communication windows.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("COM1")]
        public string ComPort
        {
            get { return (string)this["ComPort"]; }
            set { this["ComPort"] = value; }
        }
    }
}
