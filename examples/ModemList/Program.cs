// Example for 013 (TalbeNor.dll): the modem list of the PG5 tools. Opens the modem list dialog over the modem
// file beside the program (PcdModems.ini); New and Edit open the modem edit dialog, Delete asks first, and OK
// saves the list to the file. Then the choose-modem dialog reads the saved file and prints the modem picked.
//   ModemList
// What it does goes to the trace listeners of ModemList.exe.config: the console and UDP 127.0.0.1:6008 (UDP Trace Capture).
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ElveRo.PG5;
using ElveRo.PG5.ModemDialogs;

class Program
{
    [STAThread]
    static void Main()
    {
        Trace.WriteLine("modem file: " + LanverexLib.GetPcdModemFilePath());
        using (ModemListDialog list = new ModemListDialog())
            Trace.WriteLine("modem list: " + list.ShowDialog());

        using (ChooseModemDialog choose = new ChooseModemDialog())
        {
            DialogResult result = choose.ShowDialog();
            Trace.WriteLine("choose modem: " + result + (result == DialogResult.OK ? " " + choose.ModemName : string.Empty));
        }
    }
}
