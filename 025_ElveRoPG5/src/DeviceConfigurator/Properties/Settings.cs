/*
 * Holds the application-scoped settings: the name of a browser executable, two web links and two
 * help-file names. Each value is read by key from the application configuration, and the value in
 * its DefaultSettingValue attribute is used when the configuration has no entry for that key. All
 * reads go through the one shared Default instance.
 */
namespace ElveRo.PG5.DeviceConfigurator.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Wrapped by ApplicationSettingsBase.Synchronized, so callers on any thread share one
        /// instance whose property access is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        /// <summary>
        /// This is the only place the shared instance is handed out, so every reader sees the same
        /// loaded values.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IExplore.exe")]
        public string InternetExplorer {
            get {
                // The indexer looks the key up in the loaded configuration. The key must match the
                // property name exactly, or the lookup fails.
                return ((string)(this["InternetExplorer"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.support.example")]
        public string ZALRIVOSupportLink {
            get {
                // The property is application-scoped and has no setter, so it is read-only at run
                // time. Only the configuration file can change it.
                return ((string)(this["ZALRIVOSupportLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.vendor.example")]
        public string LanverexLink {
            get {
                return ((string)(this["LanverexLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SDevConf52_en.chm")]
        public string HelpFile {
            get {
                // Returns the help-file name used outside the XX7 variant; HelpFileXX7 below holds
                // the other name.
                return ((string)(this["HelpFile"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SDevConf52_XX7_en.chm")]
        public string HelpFileXX7 {
            get {
                return ((string)(this["HelpFileXX7"]));
            }
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
