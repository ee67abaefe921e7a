namespace QuaraTro.Connection {
    using System.Configuration;
    using QuaraTro.Connection.Data;
    using QuaraTro.Utilities;
    using System.ComponentModel;
    
    
    internal sealed class Settings {
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
    }
}
