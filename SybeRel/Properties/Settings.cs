using System.Collections.Specialized;
using System.Configuration;

namespace JalraRia.SybeRel.Properties
{
    /// <summary>
    /// The editors' settings, kept per user.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // ---- Anim notify editor ----

        /// <summary>
        /// Camera position per mesh name, as Vector3d text.
        /// </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public StringDictionary CameraPositions
        {
            get { return (StringDictionary)this["CameraPositions"]; }
            set { this["CameraPositions"] = value; }
        }

        /// <summary>
        /// Camera rotation per mesh name, as Vector3d text.
        /// </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public StringDictionary CameraRotations
        {
            get { return (StringDictionary)this["CameraRotations"]; }
            set { this["CameraRotations"] = value; }
        }

        /// <summary>
        /// The notify types last chosen for a new notify.
        /// </summary>
        [UserScopedSetting]
        public StringCollection RecentNotifyTypes
        {
            get { return (StringCollection)this["RecentNotifyTypes"]; }
            set { this["RecentNotifyTypes"] = value; }
        }

        /// <summary>
        /// The property names shown as columns of the notify table.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<ArrayOfString />")]
        public StringCollection DesiredPropertyNames
        {
            get { return (StringCollection)this["DesiredPropertyNames"]; }
            set { this["DesiredPropertyNames"] = value; }
        }

        // ---- End of anim notify editor ----

        // Sound bank miner: the last mine options, as DataContract XML; empty gives the
        // default options.
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SoundBankMiner_MineOptions
        {
            get { return (string)this["SoundBankMiner_MineOptions"]; }
            set { this["SoundBankMiner_MineOptions"] = value; }
        }
        // End of sound bank miner.
    }
}
