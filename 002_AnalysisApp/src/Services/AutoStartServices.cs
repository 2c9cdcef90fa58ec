/*
 * Turns starting with Windows on and off through a per-user Run registry value, and reports
 * whether that value is set. Errors in Enable and Disable are shown in a message box; Status
 * reports false on any error.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;

namespace AnalysisApp.Services
{
    class AutoStartServices
    {
        private String RUN_LOCATION = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private String VALUE_NAME = "ProfitableTrading";

        public void Disable()
        {
            try
            {
                // CreateSubKey opens the key or creates it, so all three methods work where the
                // Run key is absent; DeleteValue is guarded because it throws for a missing value.
                using (var key = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                    if (key.GetValueNames().Contains(VALUE_NAME))
                        key.DeleteValue(VALUE_NAME);
            }
            catch (Exception e)
            {
                MessageBox.Show("Nie udało się usuniąć programu z AutoStartu" + "\r\n\r\n" + e.Message);
            }
        }

        public void Enable()
        {
            try
            {
                // The Run entry points at PTS.exe in the application folder, not at the running
                // module's path.
                string exePath = AppDomain.CurrentDomain.BaseDirectory + "PTS.exe";
                using (var key = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                    key.SetValue(VALUE_NAME, exePath);
            }
            catch (Exception e)
            {
                MessageBox.Show("Nie udało się dodać programu do AutoStartu" + "\r\n\r\n" + e.Message);
            }
        }

        public bool Status()
        {
            try
            {
                string value;
                using (var key = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                    value = (string)key.GetValue(VALUE_NAME);
                // Any non-empty string counts as enabled, whatever path it holds; a non-string
                // value makes the cast throw and gives false.
                if (string.IsNullOrEmpty(value))
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
