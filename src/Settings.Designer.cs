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
                return (string)this["UserID"];
            }
            set
            {
                this["UserID"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        [DebuggerNonUserCode]
        public bool ReportErorrs
        {
            get
            {
                return (bool)this["ReportErorrs"];
            }
            set
            {
                this["ReportErorrs"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool AutoConnect
        {
            get
            {
                return (bool)this["AutoConnect"];
            }
            set
            {
                this["AutoConnect"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        [DebuggerNonUserCode]
        public bool AutoWebserver
        {
            get
            {
                return (bool)this["AutoWebserver"];
            }
            set
            {
                this["AutoWebserver"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        [DebuggerNonUserCode]
        public string Endpoints
        {
            get
            {
                return (string)this["Endpoints"];
            }
            set
            {
                this["Endpoints"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool ReloadConfig
        {
            get
            {
                return (bool)this["ReloadConfig"];
            }
            set
            {
                this["ReloadConfig"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        public bool AutoLoadButtonConfig
        {
            get
            {
                return (bool)this["AutoLoadButtonConfig"];
            }
            set
            {
                this["AutoLoadButtonConfig"] = value;
            }
        }
    }
}
