using System;
using System.Diagnostics;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    public static partial class IniToXmlTools
    {
        public static bool SetSBUSPGUAndModem_PCD2M5xx0()
        {
            SerialSBusParameters sbusParam = GetSerialSBUSParameters();
            ModemParameters modemParam = GetModemParameters();
            // If neither Serial/S-bus on LonVw nor a modem is configured, skip!
            if (!sbusParam.bSerialUsed && !modemParam.bModemUsed)
            {
                return true;
            }
            bool bGatewayUsed = iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1";
            int iGatewayPort = GetGatewayMasterPort();
            BluetoothParameters BluetoothParam = GetBluetoothParameters(pcdConfig);
            PPPParameters PPPParam = GetPPPParameters();
            bool bResult = true;
            bool bPguIsRs485 = false;

            // Cable Modem - Switch Modem port
            if (modemParam.bModemUsed)
            {
                switch (modemParam.iModemPort)
                {
                    // Modem on PCD2 (PCD2.M5x40, PCD2.M5x60 only) or PCD7 (PCD2.M5xx0 only) RS232/RS485 port
                    case 0:
                        // Modem on Onboard RS232/RS485 port
                        bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", "rs232");
                        bResult &= SetModem("onboardcomms", "rs232rs485", modemParam);
                        bResult &= SetSerialTiming("onboardcomms", "rs232rs485", modemParam.timing);
                        break;

                    // Modem on Comms. module
                    case 1:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                            // set Modem interface module on Socket A1 (T8 modems only)
                            var obj3 = DevTool.GetSlotObject("onboardcomms", "socketA1");
                            objectManager.SetObjectInSlotNode(obj3, "pcd2.commsmodule.modeminterface");

                        }
                        else
                        {
                            // set F121 Modem module on Socket A1
                            var obj = DevTool.GetSlotObject("onboardcomms", "socketA1");
                            objectManager.SetObjectInSlotNode(obj, "pcd7.commsmodule.pcd7f121");
                        }
                        // Modem on Comms. module A1
                        bResult &= SetModem("onboardcomms", "socketA1", modemParam);
                        bResult &= SetSerialTiming("onboardcomms", "socketA1", modemParam.timing);
                        break;

                    // Cable Modem on Socket A2
                    case 2:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }

                        }
                        // set F121 Modem module on Socket A2
                        var obj4 = DevTool.GetSlotObject("onboardcomms", "socketA2");
                        objectManager.SetObjectInSlotNode(obj4, "pcd7.commsmodule.pcd7f121");
                        // Modem on Comms. module A2
                        bResult &= SetModem("onboardcomms", "socketA2", modemParam);
                        bResult &= SetSerialTiming("onboardcomms", "socketA2", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot0
                    case 100:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }

                        if (IsBluetoothUsedOnPort(BluetoothParam, 101))
                        {
                            // set F160 Bluetooth module on Slot0
                            var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 101)
                        {
                            // set F121 PPP module on Slot0
                            var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");
                            // set PPP Port for Slot0 port 0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        }
                        else
                        {
                            // set F110 Serial module on Slot0
                            var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                        }
                        // S-Bus port for Slot0
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        // Modem port for Slot0
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        // Gateway port for Slot0
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // Slot0 second S-Bus port and Gateway
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // Update Slot0 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // Modem properties of Slot0
                        bResult &= SetModem("onboardslots", "slot0", modemParam);
                        bResult &= SetSerialTiming("onboardslots", "slot0", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot0 Port2
                    case 101:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 100)
                        {
                            // set F121 PPP module on Slot0
                            var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");
                            // set PPP dial Port for Slot0 port0 on Slot0 port2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        }
                        else
                        {
                            // set F121 module on Slot0
                            var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                        }
                        // S-Bus port for Slot0 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        // Gateway port for Slot0 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // S-Bus port for Slot0 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        // Modem port for Slot0 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        // Gateway port for Slot0
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // Update Slot0 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot0", 0);
                        // Modem properties of Slot0 port2
                        bResult &= SetModem22("onboardslots", "slot0", modemParam);
                        bResult &= SetSerialTiming2("onboardslots", "slot0", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot1
                    case 110:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (IsBluetoothUsedOnPort(BluetoothParam, 111))
                        {
                            // set F160 Bluetooth module on Slot1
                            var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 111)
                            {
                                // set F121 PPP module on Slot1
                                var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");

                                //Modem 2 setting for port 111
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            }
                            else
                            {
                                // set F110 Serial module on Slot1
                                var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                            }
                        }
                        // S-Bus port for Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        // Modem port for Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        // Gateway port for Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        // Slot1 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        // Update Slot1 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot1", 1);
                        // Modem properties of Slot1 port 0 
                        bResult &= SetModem("onboardslots", "slot1", modemParam);
                        bResult &= SetSerialTiming("onboardslots", "slot1", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot1 port2
                    case 111:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 110)
                        {
                            // set F121 PPP module on Slot1
                            var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");
                            // set PPP dial Port for Slot1
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        }
                        else
                        {
                            // set F121 module on Slot1
                            var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                        }
                        // S-Bus port for Slot1 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        // Gateway port for Slot1 first port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        // S-Bus port for Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        // Modem port for Slot1 on Port 1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        // Gateway port for Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        // Update Slot1 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot1", 1);
                        // Modem properties of Slot1 port 1
                        bResult &= SetModem22("onboardslots", "slot1", modemParam);
                        bResult &= SetSerialTiming2("onboardslots", "slot1", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot2
                    case 120:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (IsBluetoothUsedOnPort(BluetoothParam, 121))
                        {
                            // set F160 Bluetooth module on Slot2
                            var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 121)
                            {
                                // set F121 PPP module on Slot2
                                var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");

                                //Modem 2 setting for port 121
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            }
                            else
                            {
                                // set F110 Serial module on Slot2
                                var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                            }
                        }
                        // S-Bus port for Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        // Modem port for Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        // Gateway port for Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        // Slot2 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        // Update Slot2 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot2", 2);
                        // Modem properties of Slot2
                        bResult &= SetModem("onboardslots", "slot2", modemParam);
                        bResult &= SetSerialTiming("onboardslots", "slot2", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot2 port2
                    case 121:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 120)
                        {
                            // set F121 PPP module on Slot2
                            var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");
                            // set PPP Port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        }
                        else
                        {
                            // set F121 module on Slot2
                            var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                        }
                        // S-Bus port for Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        // Gateway port for Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        // Slot2 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        // Update Slot2 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot2", 2);
                        // Modem properties of Slot2
                        bResult &= SetModem22("onboardslots", "slot2", modemParam);
                        bResult &= SetSerialTiming2("onboardslots", "slot2", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot3
                    case 130:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (IsBluetoothUsedOnPort(BluetoothParam, 131))
                        {
                            // set F160 Bluetooth module on Slot3
                            var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 131)
                            {
                                // set F121 PPP module on Slot3
                                var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");

                                //Modem 2 setting for port 131
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            }
                            else
                            {
                                // set F110 Serial module on Slot3
                                var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                            }
                        }
                        // S-Bus port for Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        // Modem port for Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        // Gateway port for Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        // Slot3 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        // Update Slot3 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot3", 3);
                        // Modem properties of Slot3
                        bResult &= SetModem("onboardslots", "slot3", modemParam);
                        bResult &= SetSerialTiming("onboardslots", "slot3", modemParam.timing);
                        break;

                    // Modem on Onboard Serial Slot3 port2
                    case 131:
                        if (modemParam.sModemName.StartsWith("T8"))
                        {
                            // set T8 Modem interface module on Slot4
                            if (modemParam.sModemName == "T813/T814")
                            {
                                var obj = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2t813");
                            }
                            else
                            {
                                var obj2 = DevTool.GetSlotObject("onboardslots", "slot4");
                                objectManager.SetObjectInSlotNode(obj2, "pcd2.commsmodule.pcd2t850");
                            }
                        }
                        if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 130)
                        {
                            // set F121 PPP module on Slot3
                            var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f121");
                            // set PPP dial Port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        }
                        else
                        {
                            // set F121 module on Slot3
                            var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                            objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                        }
                        // S-Bus port for Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        // Gateway port for Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        // Slot3 second port
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        // Update Slot3 module name (now can be modem module as well)
                        UpdateLabelText("onboardslots", "slot3", 3);
                        // Modem properties of Slot3
                        bResult &= SetModem22("onboardslots", "slot3", modemParam);
                        bResult &= SetSerialTiming2("onboardslots", "slot3", modemParam.timing);
                        break;

                    // Invalid Modem port
                    default:
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, $"Info : Invalid Modem port number '{modemParam.iModemPort.ToString()}'");
                        bResult = false;
                        break;
                }
            }

            // Cable RS232/RS485/S-Net - Switch S-Bus port
            if (sbusParam.bSerialUsed)
            {
                // Modem has same port as S-Bus
                if (modemParam.bModemUsed && modemParam.iModemPort == sbusParam.iPort)
                {
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, $"Info : Modem defined on same S-Bus port (port : '{sbusParam.iPort.ToString()}').");
                    return false;
                }

                switch (sbusParam.iPort)
                {
                    // S-Bus on PCD2 (PCD2.M5x40, PCD2.M5x60 only) or PCD7 (PCD2.M5xx0 only) RS232/RS485 port
                    case 0:
                        // PGU port is RS485
                        bPguIsRs485 = iniConfig.GetValue("SbusPgu", "PguIsRS485") == "1";
                        if (bPguIsRs485)
                        {
                            bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", "rs485");
                        }
                        else
                        {
                            bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "general", "porttype", "rs232");
                        }
                        // S-Bus port
                        bResult &= DevTool.SetStringProperty("onboardcomms", "rs232rs485", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardcomms", "rs232rs485", sbusParam.timing);
                        break;

                    // S-Net on Comms. module
                    case 1:
                        if (IsBluetoothUsedOnPort(BluetoothParam, 1))
                        {
                            // set F160 Bluetooth module on Socket A1
                            var obj = DevTool.GetSlotObject("onboardcomms", "socketA1");
                            objectManager.SetObjectInSlotNode(obj, "pcd7.commsmodule.pcd7f160");
                        }
                        else
                        {
                            // set F110 Serial module on Socket A1
                            var obj = DevTool.GetSlotObject("onboardcomms", "socketA1");
                            objectManager.SetObjectInSlotNode(obj, "pcd7.commsmodule.pcd7f110");
                        }
                        bResult &= DevTool.SetStringProperty("onboardcomms", "socketA1", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardcomms", "socketA1", sbusParam.timing);
                        break;

                    // Serial on Comms. module A2
                    case 2:
                        if (IsBluetoothUsedOnPort(BluetoothParam, 2))
                        {
                            // set F160 Bluetooth module on Socket A2
                            var obj = DevTool.GetSlotObject("onboardcomms", "socketA2");
                            objectManager.SetObjectInSlotNode(obj, "pcd7.commsmodule.pcd7f160");
                        }
                        else
                        {
                            // set F110 Serial module on Socket A2
                            var obj = DevTool.GetSlotObject("onboardcomms", "socketA2");
                            objectManager.SetObjectInSlotNode(obj, "pcd7.commsmodule.pcd7f110");
                        }
                        bResult &= DevTool.SetStringProperty("onboardcomms", "socketA2", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardcomms", "socketA2", sbusParam.timing);
                        break;

                    // Enabling S-Net on Integrated Snet interface
                    case 3:
                        bResult &= DevTool.SetStringProperty("onboardcomms", "snet", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardcomms", "snet", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot0
                    case 100:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 101))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 101))
                            {
                                // set F160 Bluetooth module on port 0 of Slot0
                                var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");

                                // S-Bus port for Slot0
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                // Gateway port for Slot0
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 101)
                                {
                                    // set F121 PPP module on Slot0
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                                    // S-Bus port for Slot0
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                    // Modem port for Slot0
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                                    // Gateway port for Slot0
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 101)
                                    {
                                        // set F110 Serial module on Slot0
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                        // S-Bus port for Slot0
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                                        // Gateway port for Slot0
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot0
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100");
                                    }
                                }
                            }
                            // S-Bus port for Slot0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            // Gateway port for Slot0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            // Update Slot0 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        // S-Net port enabled on Slot0
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardslots", "slot0", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot0 port2
                    case 101:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 100))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 101))
                            {
                                // set F160 Bluetooth module on port 0 of Slot0
                                var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 100)
                                {
                                    // set F121 PPP module on Slot0
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 100)
                                    {
                                        // set F110 Serial module on Slot0
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot0
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot0");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                                    }
                                }
                            }
                            // S-Bus port for Slot0 port2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            // Gateway port for Slot0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            // S-Bus port for Slot0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            // Gateway port for Slot0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            // Update Slot0 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        // S-Bus port enabled on Slot0 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "enabledserialsbus2", "1");
                        bResult &= SetSerialTiming2("onboardslots", "slot0", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot1
                    case 110:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 111))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 111))
                            {
                                // set F160 Bluetooth module on port 1 of Slot1
                                var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");

                                // S-Bus port for Slot1
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                // Gateway port for Slot1
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 111)
                                {
                                    // F121 PPP module on Slot1
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                                    // S-Bus port for Slot1
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                    // Modem port for Slot1
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                                    // Gateway port for Slot1
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 111)
                                    {
                                        // F110 Serial module on Slot1
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                        // S-Bus port for Slot1
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                                        // Gateway port for Slot1
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                                    }
                                    else
                                    {
                                        // F110 Serial module on Slot1
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100");
                                    }
                                }
                            }
                            // S-Bus port for Slot1
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            // Gateway port for Slot1
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            // Update Slot1 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // S-Bus port enabled on Slot1
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardslots", "slot1", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot1 port2
                    case 111:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 110))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 111))
                            {
                                // set F160 Bluetooth module on port 1 of Slot1
                                var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 110)
                                {
                                    // F121 PPP module on Slot1
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 110)
                                    {
                                        // F110 Serial module on Slot1
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                    }
                                    else
                                    {
                                        // F110 Serial module on Slot1
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot1");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                                    }
                                }
                            }
                            // S-Bus port for Slot1 port 0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            // Gateway port for Slot1 port 0
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            // S-Bus port for Slot1
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            // Gateway port for Slot1
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            // Update Slot1 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        // S-Bus port enabled on Slot1 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "enabledserialsbus2", "1");
                        bResult &= SetSerialTiming2("onboardslots", "slot1", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot2
                    case 120:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 121))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 121))
                            {
                                // set F160 Bluetooth module on port 1 of Slot2
                                var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");

                                // S-Bus port for Slot2
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                // Gateway port for Slot2
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 121)
                                {
                                    // set F121 PPP module on Slot2
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                                    // S-Bus port for Slot2
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                    // Modem port for Slot2
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                                    // Gateway port for Slot2
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 121)
                                    {
                                        // set F110 Serial module on Slot2
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                        // S-Bus port for Slot2
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                                        // Gateway port for Slot2
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot2
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100");
                                    }
                                }
                            }
                            // S-Bus port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            // Gateway port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            // Update Slot2 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        // S-Bus port enabled on Slot2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardslots", "slot2", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot2 port2
                    case 121:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 120))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 121))
                            {
                                // set F160 Bluetooth module on port 1 of Slot2
                                var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 120)
                                {
                                    // set F121 PPP module on Slot2
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 120)
                                    {
                                        // set F110 Serial module on Slot2
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot2
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot2");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                                    }
                                }
                            }
                            // S-Bus port for Slot2 port2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            // Gateway port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            // S-Bus port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            // Gateway port for Slot2
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            // Update Slot2 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        // S-Bus port enabled on Slot2 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "enabledserialsbus2", "1");
                        bResult &= SetSerialTiming2("onboardslots", "slot2", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot3
                    case 130:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 131))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 131))
                            {
                                // set F160 Bluetooth module on port 1 of Slot3
                                var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");

                                // S-Bus port for Slot3
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                // Gateway port for Slot3
                                bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 131)
                                {
                                    // set F121 PPP module on Slot3
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f121");
                                    // S-Bus port for Slot3
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                    // Modem port for Slot3
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                                    // Gateway port for Slot3
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 131)
                                    {
                                        // set F110 Serial module on Slot3
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                        // S-Bus port for Slot3
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                                        // Gateway port for Slot3
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot3
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100");
                                    }
                                }
                            }
                            // S-Bus port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            // Gateway port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            // Update Slot3 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        // S-Bus port enabled on Slot3
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "enabledserialsbus", "1");
                        bResult &= SetSerialTiming("onboardslots", "slot3", sbusParam.timing);
                        break;

                    // S-Bus on Onboard Serial Slot3 port2
                    case 131:
                        if (!(modemParam.bModemUsed && modemParam.iModemPort == 130))
                        {
                            if (IsBluetoothUsedOnPort(BluetoothParam, 131))
                            {
                                // set F160 Bluetooth module on port 1 of Slot3
                                var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f160");
                            }
                            else
                            {
                                if (PPPParam.bPPPUsed && PPPParam.iPPPPort == 130)
                                {
                                    // set F121 PPP module on Slot3
                                    var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                    objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                    bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                                }
                                else
                                {
                                    if (bGatewayUsed && iGatewayPort == 130)
                                    {
                                        // set F110 Serial module on Slot3
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2100f110");
                                    }
                                    else
                                    {
                                        // set F110 Serial module on Slot3
                                        var obj = DevTool.GetSlotObject("onboardslots", "slot3");
                                        objectManager.SetObjectInSlotNode(obj, "pcd2.commsmodule.pcd2f2210f110");
                                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                                    }
                                }
                            }
                            // S-Bus port for Slot3 (port0)
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            // Gateway port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            // S-Bus port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            // Gateway port for Slot3
                            bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            // Update Slot3 module name (now can be modem module as well)
                            UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        // S-Bus port enabled on Slot3 port2
                        bResult &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "enabledserialsbus2", "1");
                        bResult &= SetSerialTiming2("onboardslots", "slot3", sbusParam.timing);
                        break;

                    // Invalid S-Bus port
                    default:
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, $"Info : Invalid S-Bus port number '{sbusParam.iPort.ToString()}'");
                        bResult = false;
                        break;
                }
            }
            return bResult;
        }
    }
}
