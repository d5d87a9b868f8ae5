namespace Norremex.GA58.Updater.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0"), CompilerGenerated]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)SettingsBase.Synchronized(new Settings()));

        [DebuggerNonUserCode, DefaultSettingValue(""), UserScopedSetting]
        public string DefaultLanguage
        {
            get
            {
                return (string)this["DefaultLanguage"];
            }
            set
            {
                this["DefaultLanguage"] = value;
            }
        }

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
