// Example for 025's automation API (IDevConfAuto of SDevConf52.exe): creates a device, puts a card into a slot,
// sets the communication settings, saves the device (with its settings file .5hw), opens it again and reads
// its slots, settings and IO mapping back.
//   DevConfAutoExample [device file] [device type]
// The device file defaults to ./example.saiadev, the type to pcd3.controller.pcd3m5540.
using System;
using System.Collections.Generic;
using System.IO;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.IOMap;
using ElveRo.PG5.Messages;
using ElveRo.PG5.XMLTools;

class Program
{
    static int Main(string[] args)
    {
        string sFile = Path.GetFullPath(args.Length > 0 ? args[0] : "example.saiadev");
        string sType = args.Length > 1 ? args[1] : "pcd3.controller.pcd3m5540";
        IDevConfAuto auto = new DevConfAuto();

        DevDocument device = auto.CreateDevice(sType);
        if (device == null)
        {
            Console.Error.WriteLine("no device of type " + sType);
            return 1;
        }
        Console.WriteLine("created " + auto.GetDeviceType(device));
        Console.WriteLine("cards for onboardslots.slot0: " + string.Join(", ", auto.GetObjectListForSlot(device, "onboardslots.slot0")));
        bool bOK = Step("put pcd3.io.pcd3e110 into onboardslots.slot0", auto.PutObjectInSlot(device, "pcd3.io.pcd3e110", "onboardslots.slot0"));
        bOK &= Step("S-Bus on, station 12", auto.SetSBusSettings(device, true, 12));
        bOK &= Step("S-Bus PGU on the RS-232 port", auto.SetSerialPGU(device, "onboardcomms", "rs232", true));
        bOK &= Step("RS-232 S-Bus timing: data mode, 115200 baud", auto.SetSerialCommunicationTiming(device, "onboardcomms", "rs232", "data", 115200, 0, 0, 0));
        // null: the device type has no validation script, nothing to report
        MessageList messages = auto.ValidateConfiguration(device);
        bOK &= Step("validation", messages == null || messages.Count == 0);
        bOK &= Step("save " + sFile, auto.Save(device, sFile, true, true));
        Console.WriteLine("settings file: " + Path.ChangeExtension(sFile, ".5hw") + (File.Exists(Path.ChangeExtension(sFile, ".5hw")) ? "" : " (missing)"));

        DevDocument reopened = auto.Open(sFile);
        if (reopened == null)
        {
            Console.Error.WriteLine("unable to open " + sFile);
            return 1;
        }
        Console.WriteLine("reopened " + auto.GetDeviceType(reopened));
        foreach (KeyValuePair<string, string> slot in auto.GetSlotOccupationList(reopened))
        {
            Console.WriteLine("  slot {0}: {1}", slot.Key, string.IsNullOrEmpty(slot.Value) ? "-" : slot.Value);
        }
        DevTool.xDeviceRoot = auto.GetXmlDeviceElement(reopened);
        Console.WriteLine("S-Bus station {0}, RS-232 PGU {1} at {2} baud", DevTool.GetStringProperty("this", "this", "sbus", "sbusstation"),
            DevTool.GetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus") ? "on" : "off",
            DevTool.GetStringProperty("onboardcomms", "rs232", "timingserialsbus", "baudrateserialsbus"));

        List<IOMapping> inputs = null, outputs = null;
        bOK &= Step("read the IO mapping", auto.GetIOMapping(reopened, ref inputs, ref outputs));
        Console.WriteLine("IO mapping: {0} inputs, {1} outputs", inputs == null ? 0 : inputs.Count, outputs == null ? 0 : outputs.Count);
        foreach (IOMapping mapping in Join(inputs, outputs))
        {
            Console.WriteLine("  {0} {1} {2}: {3} x{4} at {5}", mapping.SlotPath, mapping.ModuleName, mapping.IsInput ? "in" : "out",
                mapping.MediaType, mapping.NumberOfMedia, mapping.MediaAddressMaster);
        }
        return bOK ? 0 : 1;
    }

    static bool Step(string sWhat, bool bOK)
    {
        Console.WriteLine("{0}: {1}", sWhat, bOK ? "ok" : "FAILED");
        return bOK;
    }

    static IEnumerable<IOMapping> Join(List<IOMapping> a, List<IOMapping> b)
    {
        foreach (List<IOMapping> list in new List<IOMapping>[] { a, b })
            if (list != null)
                foreach (IOMapping mapping in list)
                    yield return mapping;
    }
}
