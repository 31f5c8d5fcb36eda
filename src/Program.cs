/*
 * Starts the app: it records the primary Bluetooth radio's mode (not on the Widcomm stack), opens
 * the registry's default profile in a GRemote form when AutoLoad is "1" or shows Welcome
 * otherwise, and after that form closes puts the radio back into the recorded mode.
 */
using System.Windows.Forms;

using Microsoft.Win32;

using InTheHand.Net.Bluetooth;
using System;

namespace GRemote  
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            // CreateSubKey opens the per-user key or creates it on first run, so the GetValue
            // defaults below apply.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
            bool launchedProfile = false;

            RadioMode currMode = RadioMode.PowerOff;
            if (!Util.isWidcommStack() && BluetoothRadio.PrimaryRadio != null)
                currMode = BluetoothRadio.PrimaryRadio.Mode;

            if (rk.GetValue("AutoLoad", "0").ToString() == "1")
            {
                string def = rk.GetValue("Default", "-1").ToString();
                if (def != "-1")
                {
                    // The Default index is a suffix on each value name, e.g. "2" reads IP2,
                    // Password2, Name2 and isIP2.
                    string ip = rk.GetValue("IP" + def, "").ToString();
                    string pw = rk.GetValue("Password" + def, "").ToString();
                    string name = rk.GetValue("Name"+def, "").ToString();
                    int isip = (int)rk.GetValue("isIP" + def, 1);
                    launchedProfile = true;
                    GRemote remote = new GRemote(ip, name, pw, isip, true);
                    // The password form stores a corrected password under this profile's index.
                    remote.ProfileIdx = Int32.Parse(def);
                    Application.Run(remote);
                }
            }

            if (!launchedProfile)
            {
                Application.Run(new Welcome());
            }

            if (!Util.isWidcommStack() && BluetoothRadio.PrimaryRadio != null)
            {
                BluetoothRadio.PrimaryRadio.Mode = currMode;
            }
        }
    }
}
