namespace EBasicExtensionUtilities.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("' BEGIN HEADER\r\n\r\nModule EBASICMODULE\r\n\' **********************************************" +
            "************************\r\n\' ************************EBasicGeneratedAssembly***********" +
            "************\r\n\' **********************************************************************\r\n\r\n")]
        public string PreNamespacesDomText {
            get {
                return ((string)(this["PreNamespacesDomText"]));
            }
            set {
                this["PreNamespacesDomText"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\r\nEnd Module")]
        public string PostNamespacesDomText {
            get {
                return ((string)(this["PostNamespacesDomText"]));
            }
            set {
                this["PostNamespacesDomText"] = value;
            }
        }
    }
}
