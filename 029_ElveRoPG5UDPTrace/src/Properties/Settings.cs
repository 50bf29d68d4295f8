/*
 * User-scoped application settings of UDP Trace Capture: the main window's placement, restored on
 * Load and saved on FormClosing (UDPTraceView.cs). The defaults open a normal window.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.UDPTrace.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100, 100")]
        public Point UDPTraceViewLocation
        {
            get { return (Point)this["UDPTraceViewLocation"]; }
            set { this["UDPTraceViewLocation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("830, 530")]
        public Size UDPTraceViewSize
        {
            get { return (Size)this["UDPTraceViewSize"]; }
            set { this["UDPTraceViewSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public FormWindowState UDPTraceViewWindowState
        {
            get { return (FormWindowState)this["UDPTraceViewWindowState"]; }
            set { this["UDPTraceViewWindowState"] = value; }
        }
    }
}
