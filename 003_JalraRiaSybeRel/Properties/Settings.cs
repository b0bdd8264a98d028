using System.Configuration;

namespace JalraRia.SybeRel.Properties
{
	/// <summary>
	/// The editors' user settings, saved per user by the .NET settings provider.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		// Sound bank miner (issue 6): the last mine options, as DataContract XML; empty gives the
		// default options.
		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string SoundBankMiner_MineOptions
		{
			get { return (string)this["SoundBankMiner_MineOptions"]; }
			set { this["SoundBankMiner_MineOptions"] = value; }
		}
		// End of sound bank miner (issue 6).
	}
}
