using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace LaunchPadForOBS_5.Properties
{
    [CompilerGenerated, GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        [DebuggerNonUserCode]
        public string UserID
        {
            get
            {
                return (string)((SettingsBase)this)["UserID"];
            }
            set
            {
                ((SettingsBase)this)["UserID"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        [DebuggerNonUserCode]
        public bool ReportErorrs
        {
            get
            {
                return (bool)((SettingsBase)this)["ReportErorrs"];
            }
            set
            {
                ((SettingsBase)this)["ReportErorrs"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool AutoConnect
        {
            get
            {
                return (bool)((SettingsBase)this)["AutoConnect"];
            }
            set
            {
                ((SettingsBase)this)["AutoConnect"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        [DebuggerNonUserCode]
        public bool AutoWebserver
        {
            get
            {
                return (bool)((SettingsBase)this)["AutoWebserver"];
            }
            set
            {
                ((SettingsBase)this)["AutoWebserver"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        [DebuggerNonUserCode]
        public string Endpoints
        {
            get
            {
                return (string)((SettingsBase)this)["Endpoints"];
            }
            set
            {
                ((SettingsBase)this)["Endpoints"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool ReloadConfig
        {
            get
            {
                return (bool)((SettingsBase)this)["ReloadConfig"];
            }
            set
            {
                ((SettingsBase)this)["ReloadConfig"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool AutoLoadButtonConfig
        {
            get
            {
                return (bool)((SettingsBase)this)["AutoLoadButtonConfig"];
            }
            set
            {
                ((SettingsBase)this)["AutoLoadButtonConfig"] = value;
            }
        }
    }
}
