/*
 * Turns the PPP settings read from the old configuration into communication modules and port
 * properties in the device's slot tree, with one entry point per CPU family. Each method reads the
 * PPP parameters and returns true at once when PPP is off. Otherwise it reads the Bluetooth
 * parameters from pcdConfig and switches on the PPP port number, which selects an onboard socket
 * or slot. If that place is still empty, it receives a module whose type depends on whether
 * Bluetooth also uses the same port, so one module can serve both. Port numbers the family does
 * not know are traced and make the method return false.
 */
namespace ElveRo.PG5.DeviceConfigurationConversion
{
    using System;
    using System.Diagnostics;
    using ElveRo.PG5.IniHandler;
    using ElveRo.PG5.XmlTemplateManager;
    using ElveRo.PG5.XMLTools;

    /// <summary>
    /// In the file we have also some common property parameters
    /// </summary>
    static public partial class IniToXmlTools
    {
        #region Public Methods

        /// <summary>
        /// set the PPP parameters for PCD2.M5xx0.I20 devices
        /// </summary>
        /// <returns>true if success</returns>
        static public bool SetPPP_PCD2M5xx0()
        {
            // The PPP parameters are fetched anew on each call; only bPPPUsed and iPPPPort are
            // read below.
            PPPParameters localPPP = IniToXmlTools.GetPPPParameters();

            // With PPP off, nothing is placed and the call still counts as a success, so a caller
            // can run this step for every configuration.
            if (localPPP.bPPPUsed == false)
            {
                return true;
            }

            // The Bluetooth parameters are used only to choose between the two module types for
            // the selected socket or slot; they never change which socket or slot is picked.
            BluetoothParameters btParams = IniToXmlTools.GetBluetoothParameters(pcdConfig);

            // Starts true and is only ever lowered, by the default case or by a failed property
            // write in the slot cases. Because "&=" on bool always evaluates its right side, one
            // failed write does not skip the writes after it; all are attempted and the result is
            // the AND of them all.
            bool bSucceed = true;

            // Port numbers for this family: 0 places nothing, 1 and 2 pick onboard sockets A1 and
            // A2, and 100 to 131 pick onboard slots 0 to 3. For the slots the tens digit gives the
            // slot, and each slot owns an even and an odd port, for example 100/101 for slot0 and
            // 130/131 for slot3. Any other value reaches default.
            switch (localPPP.iPPPPort)
            {
                // Port 0 needs no module, so the slot tree stays unchanged and the method returns
                // true.
                case 0:
                    {
                        break;
                    }

                // If socket A1 already holds anything, it is left as it is and the case still
                // succeeds. Whichever step fills the socket first decides its module.
                case 1:
                    {
                        // socketA1
                        // Check if the socket has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA1")))
                        {
                            // Bluetooth on port 1 selects pcd7f160, and otherwise pcd7f121 is
                            // placed. No port properties are written for sockets, only the module.
                            if (IsBluetoothUsedOnPort(btParams, 1))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA1"), "pcd7.commsmodule.pcd7f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA1"), "pcd7.commsmodule.pcd7f121");
                            }
                        }
                        break;
                    }

                // Same handling as socket A1, but for port 2 and socket A2.
                case 2:
                    {
                        // socketA2
                        // Check if the socket has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA2")))
                        {
                            // The Bluetooth test uses port 2, the same number as the PPP port,
                            // unlike the slot cases below, which always test the odd port of the
                            // pair.
                            if (IsBluetoothUsedOnPort(btParams, 2))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA2"), "pcd7.commsmodule.pcd7f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA2"), "pcd7.commsmodule.pcd7f121");
                            }
                        }
                        break;
                    }

                // Even port of the slot0 pair. Cases 100 and 101 give the same result, because
                // both fill slot0 and both test Bluetooth on port 101, so a change to one must be
                // copied to the other.
                case 100:   // backward compatibility only
                    {
                        // slot0
                        // Check if the slot has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
                        {
                            // The odd port 101 is tested even though PPP was set on 100, because
                            // in the slot cases Bluetooth is tied to the odd port of the pair.
                            if (IsBluetoothUsedOnPort(btParams, 101))
                            {
                                // With Bluetooth on port 101, pcd2f2210f160 is placed and
                                // portmodem2 is not written in this branch.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                // Without Bluetooth, pcd2f2210f121 is placed.
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
                                // In the no-Bluetooth branch the second modem gets the odd port
                                // 101.
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            }
                            // These writes run whichever module was placed. The even port (100)
                            // goes to serialsbus, modem and gatewayserialsbus, and the odd port
                            // (101) goes to serialsbus2 and gatewayserialsbus2. Port numbers are
                            // passed as strings.
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            // The last argument is the slot index and matches the slot name, here
                            // slot0 and 0. It runs after the module and properties are set and
                            // does not affect bSucceed.
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        break;
                    }

                // Odd port of the slot0 pair. The body is the same as case 100, including testing
                // Bluetooth on 101 and writing 100 and 101 to the same properties.
                case 101:   // backward compatibility only
                    {
                        // Check if the slot has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot0")))
                        { 
                            if (IsBluetoothUsedOnPort(btParams, 101))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot0", 0);
                        }
                        break;
                    }

                // Slot1 pair, even port. Example: port 110 tests Bluetooth on 111. Serialsbus,
                // modem and gatewayserialsbus get "110", and serialsbus2 and gatewayserialsbus2
                // get "111". Without Bluetooth, portmodem2 also gets "111". The label index is 1.
                case 110:   // backward compatibility only
                    {
                        // slot1
                        // Check if the slot has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 111))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        break;
                    }

                // Odd port of the slot1 pair. The result is the same as case 110.
                case 111:   // backward compatibility only
                    {
                        // slot1
                        // Check if the slot has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot1")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 111))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot1", 1);
                        }
                        break;
                    }

                // Slot2 pair, even port. Example: port 120 tests Bluetooth on 121. The first three
                // properties get "120", serialsbus2 and gatewayserialsbus2 get "121", and the
                // label index is 2.
                case 120:   // backward compatibility only
                    {
                        // slot2
                        // Check if the slot has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        break;
                    }

                // Odd port of the slot2 pair. It does exactly what case 120 does.
                case 121:   // backward compatibility only
                    {
                        // Check if the slot2 hs been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot2")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 121))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot2"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot2", 2);
                        }
                        break;
                    }

                // Slot3 pair, even port. Example: port 130 tests Bluetooth on 131. The first three
                // properties get "130", the second pair gets "131", and the label index is 3.
                case 130:   // backward compatibility only
                    {
                        // Check if the slot3 hs been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 131))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        break;
                    }

                // Odd port of the slot3 pair, the same as case 130. This is the highest port this
                // family accepts; 132 and above go to default.
                case 131:   // backward compatibility only
                    {
                        // Check if the slot3 hs been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardslots.slot3")))
                        {
                            if (IsBluetoothUsedOnPort(btParams, 131))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd2.commsmodule.pcd2f2210f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardslots", "slot3"), "pcd2.commsmodule.pcd2f2210f121");
                                bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            }
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            bSucceed &= DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                            IniToXmlTools.UpdateLabelText("onboardslots", "slot3", 3);
                        }
                        break;
                    }

                // Unknown ports, such as 3, 99 or 140, leave the slot tree unchanged and make the
                // call fail. The message is written only when the TraceInfo switch is on.
                default:
                    {
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid PPP port number '{0}'", localPPP.iPPPPort.ToString()));
                        bSucceed = false;
                        break;
                    }
            }

            // True when PPP is off, the port is 0, the target was already filled, or every
            // property write succeeded. False when the port is unknown or any write failed.
            return bSucceed;
        }

        /// <summary>
        /// set the PPP parameters
        /// </summary>
        /// <returns>true if success</returns>
        static public bool SetPPP_PCD3M20x0_PCD3M21x0()
        {
            // Same flow as the PCD2 method, but this family accepts only ports 0 and 1 and has a
            // single socket A and no onboard slots.
            PPPParameters localPPP = IniToXmlTools.GetPPPParameters();

            // PPP off means success with nothing to do, as in the other methods.
            if (localPPP.bPPPUsed == false)
            {
                return true;
            }

            // Only consulted for port 1, to choose the module type for socket A.
            BluetoothParameters btParams = IniToXmlTools.GetBluetoothParameters(pcdConfig);

            // Starts true; only the default case lowers it, since no property writes happen in
            // this method.
            bool bSucceed = true;

            // The slot ports 100 to 131 that the PCD2 method accepts are not listed, so here they
            // fail through default.
            switch (localPPP.iPPPPort)
            {
                // If socket A already holds anything, nothing changes and the case still succeeds.
                case 1: // PPP through socket A
                    {
                        // Check if the slo has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA")))
                        {
                            // Bluetooth on port 1 selects pcd7f160, otherwise pcd7f121. The PPP
                            // and Bluetooth ports are the same number here.
                            if (IsBluetoothUsedOnPort(btParams, 1))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");
                            }
                        }
                        break;
                    }

                // Port 0 places no module and returns true.
                case 0:     // PPP through gateway port 0 : in fact the connection is on COM0 and it's up to you
                    {
                        break;
                    }

                // Every value other than 0 and 1 is rejected with a trace message and a false
                // result.
                default:
                    {
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid PPP port number '{0}'", localPPP.iPPPPort.ToString()));
                        bSucceed = false;
                        break;
                    }
            }

            return bSucceed;
        }

        /// <summary>
        /// set the PPP parameters for PCD3.M22x0
        /// </summary>
        /// <returns>true if success</returns>
        static public bool SetPPP_PCD3M22x0()
        {
            // Same flow again for PCD3.M22x0. It accepts ports 0, 1 and 131, and socket A is its
            // only socket.
            PPPParameters localPPP = IniToXmlTools.GetPPPParameters();

            // PPP off returns true without touching the slot tree.
            if (localPPP.bPPPUsed == false)
            {
                return true;
            }

            // Only used when port 1 is selected.
            BluetoothParameters btParams = IniToXmlTools.GetBluetoothParameters(pcdConfig);

            bool bSucceed = true;

            // Port 131 is accepted here, unlike in the PCD3.M20x0/M21x0 method.
            switch (localPPP.iPPPPort)
            {
                // An already filled socket A is left as it is, and the case still succeeds.
                case 1: // PPP through socket A
                    {
                        // Check if the socket has already been set by Bluetooth
                        if (String.IsNullOrEmpty(DevTool.GetSlotContents("onboardcomms.socketA")))
                        {
                            // Bluetooth on port 1 picks pcd7f160, otherwise pcd7f121, the same as
                            // in the method above.
                            if (IsBluetoothUsedOnPort(btParams, 1))
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");
                            }
                        }
                        break;
                    }

                // Port 0 places nothing and succeeds.
                case 0: // PPP through gateway port 0 : in fact the connection is on COM0 and it's up to you
                    {
                        break;
                    }

                // Port 131 is accepted but places no module and writes no properties, so the
                // method returns true with the slot tree unchanged.
                case 131:
                    {
                        break;
                    }

                // Any port other than 0, 1 or 131 fails and is traced when TraceInfo is on.
                default:
                    {
                        Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid PPP port number '{0}'", localPPP.iPPPPort.ToString()));
                        bSucceed = false;
                        break;
                    }
            }

            // False only for a port that reaches default. No other step in this method lowers the
            // result.
            return bSucceed;
        }

        #endregion Public Methods
    }
}
