using System.Configuration;

namespace Jaltetor.TechWriter.Properties
{
    /// <summary>
    /// The user's settings of TechWriter (kept in the user's user.config).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared, synchronized instance. Program reads and saves CheckForUpdates through it.
        /// </summary>
        private static Settings mDefault = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return mDefault; }
        }

        /// <summary>
        /// Saves the settings. Mono's settings provider writes a setting that still has its default value as
        /// empty, so each is given its value first (else a check for updates would empty HelpCompiler).
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                // Assigning the value it already holds marks the setting as set, so the provider
                // writes the real value and not an empty one.
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        /// <summary>
        /// Program casts this setting to bool directly. It is true until the user clears it in the
        /// update dialog.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CheckForUpdates
        {
            get { return (bool)this["CheckForUpdates"]; }
            set { this["CheckForUpdates"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RegisteredUser
        {
            get { return (string)this["RegisteredUser"]; }
            set { this["RegisteredUser"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RegisteredEmail
        {
            get { return (string)this["RegisteredEmail"]; }
            set { this["RegisteredEmail"] = value; }
        }

        /// <summary>
        /// The address that answers with the number of the newest release (for example "9.2.0.0").
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8765/techwriter/database/version.txt")]
        public string UpdateAddress
        {
            get { return (string)this["UpdateAddress"]; }
            set { this["UpdateAddress"] = value; }
        }

        /// <summary>
        /// The HTML Help compiler the Help 1 output runs on its project (hhc.exe of HTML Help Workshop on
        /// Windows; chmcmd of Free Pascal on Linux): a program on the PATH or its full path.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("chmcmd")]
        public string HelpCompiler
        {
            get { return (string)this["HelpCompiler"]; }
            set { this["HelpCompiler"] = value; }
        }
    }
}
