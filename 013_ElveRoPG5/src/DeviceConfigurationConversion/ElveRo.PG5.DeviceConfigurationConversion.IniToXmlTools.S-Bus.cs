/*
 * Translates gateway and PPP entries from two configuration sources into the XML device
 * description. Each public method reads a port number through GetSBusGatewayInfos or
 * GetPPPParameters and switches on it. Where the target onboard slot is still empty, it places a
 * communication module object through objectManager and writes port properties with
 * XMLTools.DevTool. The gateway setters then apply gateway and timing settings to that slot or
 * onboard port. Most cases fill a slot only while it is empty, so whichever method reaches a slot
 * first usually decides its module object. Results are combined into one bool, and an unknown port
 * yields false.
 */
using System;
using System.Diagnostics;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    public static partial class IniToXmlTools
    {
        #region S-Bus Gateway Methods

        /// <summary>
        ///  Set the S-Bus Gateway on a PCD3.M6xx0 (former PCD3.M3xx0)
        ///  These devices have the ability to enable communication modules, and to configure S-Bus Gateway.
        /// </summary>
        /// <returns></returns>
        public static bool SetSBusGateway_PCD3M6xx0()
        {
            // Any value other than "1", including a null or empty one, counts as no gateway
            // configured. The method then returns success without touching the XML, so the caller
            // carries on as if the step had worked.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1") return true;  // No gateway configured - ok return
            SerialGatewayParameters sBusGatewayPar;
            PPPParameters         pppPar;
            BluetoothParameters   btPar;

            // iPort selects the switch branch below, and timing is handed unchanged to
            // SetSerialTiming or SetSerialTiming2 for whichever target that branch picks.
            sBusGatewayPar = GetSBusGatewayInfos(); // Get the IO Port number to use for the gateway and the timing parameters
            // The PPP settings are only consulted in the slot cases (100 to 131), where they
            // choose the modem variant of a module when PPP sits on the slot's other port.
            pppPar         = GetPPPParameters(); // Get the PPP port configuration
            // Bluetooth settings come from pcdConfig, not iniConfig. IsBluetoothUsedOnPort is
            // later asked about one specific port number per case, usually the second port of the
            // slot being filled.
            btPar          = GetBluetoothParameters(pcdConfig);

            // res starts true and every step is folded in with &=. For bool, & does not
            // short-circuit, so a failed step does not stop the later property writes; the caller
            // only learns that at least one step failed, not which one.
            bool res = true;

            #region switch for sBusGatewayPar.iPort

            // In the slot cases a port value 1N0 or 1N1 addresses the first or second port of
            // onboard slot N. For example, 121 leads to slot2 with the second-port gateway and
            // timing calls, and 130 leads to slot3 with the first-port ones. Values 0 and 2
            // address the onboard rs232 and rs485 ports directly, and 1 addresses the module in
            // slot0.
            switch (sBusGatewayPar.iPort)
            {
                // New Gateway definitions, 
                // 0 = Interface 0, 1 = Interface 1, 2= Interface 2, 100 = Modem0, 101 = Modem1, for PCD and LIOB devices 
                //
                //  PCD3.M3120     
                //							Slot0	    Slot1       Slot2	    Slot3 
                // 					        0	        110 ******  120	        130
                // sbus/ bitel=1    	0	            111	        121	        131	        
                // rs485            	2               	        	
                // sbus/bitel2gateway   100         ******	101	      ******            	
                //
                //  PCD3.M3160     
                //							Slot0	    Slot1       Slot2	    Slot3 
                // 					        0	        110 ******  120	        130
                // sbus/ bitel=101	    1	        111	        121	        131	        
                // rs485	            2	                	                	
                // sbus/bitel2gateway	0	
                //  PCD3.M3220     
                // 							Slot0	   Slot1	    Slot2	    Slot3 
                // 					        0	       110 ******   120	        130
                // rs232/module=pppport 	100         101	121	        131	        
                // rs485                	2               	        	
                // sbus/bitel2gateway   	100	
                //
                //  PCD3.M3260     
                //							Slot0	    Slot1	Slot2	    Slot3 
                // 					        111	        110  	120	        130
                // rs232/module=pppport 	100         101	121	        131	        
                // rs485                	2               	        	
                // sbus/bitel2gateway   	100	
                //
                //  PCD3.M3320     
                // 							Slot0	    Slot1   Slot2	    Slot3 
                // 					        0	        110 	121 ******	131
                // rs232/module=pppport 	100         101     120	        130	        
                // rs485                	2               	        	
                // sbus/bitel2gateway   	100	
                //
                //  PCD3.M3360     
                //							Slot0	    Slot1   Slot2	    Slot3 
                // 					        111	        110 	121 ******	131
                // rs232/module=pppport 	100         101     120	        130	        
                // rs485                	2               	        	
                // sbus/bitel2gateway   	100	
                //


                case 0:
                    // Onboard rs232 needs no module, so the gateway is applied before the timing,
                    // straight on the fixed port.
                    res &= SetSerialGateway("onboardcomms", "rs232", sBusGatewayPar);
                    res &= SetSerialTiming("onboardcomms", "rs232", sBusGatewayPar.timing);
                    break;
                case 1:     // As slot 0 can be Interface 0 or bluetooth module, check and insert the right one !
                    // Unlike the other slot cases, slot0 is written here without checking whether
                    // it already holds a module, so an object placed earlier by another step is
                    // replaced. Bluetooth on port 1 selects the first object; any other
                    // configuration selects the second.
                    if (IsBluetoothUsedOnPort(btPar, 1))
                        objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f160");
                    else
                        objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f110");

                    // These calls run after the placement above, so they act on whatever object
                    // slot0 now holds.
                    res &= SetSerialGateway("onboardslots", "slot0", sBusGatewayPar);
                    res &= SetSerialTiming("onboardslots", "slot0", sBusGatewayPar.timing);
                    break;
                case 2:
                    // Same as port 0, but for the onboard rs485 port.
                    res &= SetSerialGateway("onboardcomms", "rs485", sBusGatewayPar);
                    res &= SetSerialTiming("onboardcomms", "rs485", sBusGatewayPar.timing);
                    break;
                case 100:
                    // Only an empty slot0 receives a module. If an earlier step (for example
                    // SetPPP_PCD1M2xx0) already filled it, that object is kept, and only the
                    // gateway and timing calls after this block are applied. Slot contents are
                    // looked up with a dotted path, while the other calls take the group and slot
                    // as two arguments.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot0")))
                    {
                        // The variant depends on what the slot's second port, 101, carries.
                        // Bluetooth is checked before PPP, and PPP counts only when its port is
                        // exactly 101. For example, PPP on 100 or 110 falls through to the plain
                        // module.
                        if (IsBluetoothUsedOnPort(btPar, 101))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f160");
                            // The Bluetooth and modem variants also get their second-port
                            // properties set to 101; the plain variant gets none.
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 101)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port", "101");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        }
                        else
                        {
                             objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f210");
                        }
                        // The first-port properties are set to 100 for every variant. They come
                        // after the placement so that they land on the object just chosen.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        // The last argument is the slot index and must stay in step with the slot
                        // name, here 0 for slot0.
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }
                    
                    // Runs whether or not this call filled the slot, so a gateway on port 100 is
                    // applied even to a module placed earlier by another step.
                    res &= SetSerialGateway("onboardslots", "slot0", sBusGatewayPar);
                    res &= SetSerialTiming("onboardslots", "slot0", sBusGatewayPar.timing);
                    break;

                // Added for PCD3.M3x20

                case 101:
                    // Mirrors case 100 for the second port of slot0, but here PPP is checked on
                    // the other port, 100. Both ports' properties are always written when the slot
                    // is filled.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot0")))
                    {
                        // Bluetooth on 101 selects the first object; in every other configuration
                        // the object placed is the one in the two branches below.
                        if (IsBluetoothUsedOnPort(btPar, 101))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 100)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd3.commsmodule.pcd3f221f110");
                        }

                        // The modem property for 100 and the second-port properties for 101 are
                        // written whichever variant was placed, so the slot ends up describing
                        // both ports.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }

                    // The "22" and "2" variants act on the module's second gateway and timing,
                    // matching port 101 rather than 100.
                    res &= SetSerialGateway22("onboardslots", "slot0", sBusGatewayPar);
                    res &= SetSerialTiming2("onboardslots", "slot0", sBusGatewayPar.timing);
                    break;

                // Added for PCD3.M3x20
                case 110:
                    // Mirrors case 100 for slot1: the first port is 110, the second is 111, and
                    // the label index is 1.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot1")))
                    {
                        // As in case 100, Bluetooth or PPP only changes the module when it is on
                        // the slot's second port, here 111.
                        if (IsBluetoothUsedOnPort(btPar, 111))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f160");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 111)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port", "111");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f210");
                        }
                        // Written for every variant, after the object is placed.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // Applied even when slot1 was already occupied.
                    res &= SetSerialGateway("onboardslots", "slot1", sBusGatewayPar);
                    res &= SetSerialTiming("onboardslots", "slot1", sBusGatewayPar.timing);
                    break;

                // Added for PCD3.M3x20
                case 111:
                    // Mirrors case 101 for slot1, with PPP checked on 110 and the second-port
                    // gateway and timing calls.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot1")))
                    {
                        // Bluetooth on 111 selects the first object; otherwise the object in the
                        // branches below is placed.
                        if (IsBluetoothUsedOnPort(btPar, 111))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 110)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        // Both ports' properties for slot1 are written on every fill, as in case
                        // 101.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }

                    // Targets the second gateway and timing, matching port 111.
                    res &= SetSerialGateway22("onboardslots", "slot1", sBusGatewayPar);
                    res &= SetSerialTiming2("onboardslots", "slot1", sBusGatewayPar.timing);
                    break;

                // Mirrors case 100 for slot2, with ports 120 and 121 and label index 2.
                case 120:
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot2")))
                    {
                        // The second port 121 decides between the Bluetooth, modem and plain
                        // variants.
                        if (IsBluetoothUsedOnPort(btPar, 121))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f160");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port", "121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 121)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port", "121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "modem2", "portmodem2", "121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f210");
                        }
                        // First-port properties for 120, written after the placement.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }
                    
                    // Applied whether or not slot2 was filled by this call.
                    res &= SetSerialGateway("onboardslots", "slot2", sBusGatewayPar);
                    res &= SetSerialTiming("onboardslots", "slot2", sBusGatewayPar.timing);
                    break;

                // Added for PCD3.M3x20
                case 121:
                    // Mirrors case 101 for slot2, with PPP checked on 120.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot2")))
                    {
                        if (IsBluetoothUsedOnPort(btPar, 121))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 120)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot2"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        // Both ports' properties for slot2 are written on every fill.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus", "port", "120");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "modem", "portmodem", "120");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus", "portgateway", "120");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "serialsbus2", "port2", "121");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot2", "gatewayserialsbus2", "portgateway2", "121");
                        UpdateLabelText("onboardslots", "slot2", 2);
                    }

                    // Targets the second gateway and timing, matching port 121.
                    res &= SetSerialGateway22("onboardslots", "slot2", sBusGatewayPar);
                    res &= SetSerialTiming2("onboardslots", "slot2", sBusGatewayPar.timing);
                    break;

                // Added for PCD3.M3x20
                case 130:
                    // Mirrors case 100 for slot3, with ports 130 and 131 and label index 3.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot3")))
                    {
                        // The second port 131 decides the variant; Bluetooth is checked before
                        // PPP.
                        if (IsBluetoothUsedOnPort(btPar, 131))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f160");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 131)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port", "131");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "modem2", "portmodem2", "131");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f210");
                        }
                        // First-port properties for 130 are written for every variant.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }
                    
                    // Applied even when slot3 was already occupied.
                    res &= SetSerialGateway("onboardslots", "slot3", sBusGatewayPar);
                    res &= SetSerialTiming("onboardslots", "slot3", sBusGatewayPar.timing);
                    break;

                //  Added for PCD3.M3x20
                case 131:
                    // Mirrors case 101 for slot3, with PPP checked on 130.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot3")))
                    {
                        if (IsBluetoothUsedOnPort(btPar, 131))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f160");
                        }
                        else if (pppPar.bPPPUsed && pppPar.iPPPPort == 130)
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot3"), "pcd3.commsmodule.pcd3f221f110");
                        }

                        // Both ports' properties for slot3 are written on every fill.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus", "port", "130");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "modem", "portmodem", "130");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus", "portgateway", "130");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "serialsbus2", "port2", "131");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot3", "gatewayserialsbus2", "portgateway2", "131");
                        UpdateLabelText("onboardslots", "slot3", 3);
                    }
                    // Targets the second gateway and timing, matching port 131.
                    res &= SetSerialGateway22("onboardslots", "slot3", sBusGatewayPar);
                    res &= SetSerialTiming2("onboardslots", "slot3", sBusGatewayPar.timing);
                    break;
                default:
                    // The trace line is written only while the TraceInfo switch is on, but res
                    // becomes false either way, and no XML change is made for an unknown port.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'", sBusGatewayPar.iPort.ToString()));
                    res = false;                    
                    break;
            }
            #endregion switch for sBusGatewayPar.iPort     
            return res;
        }


        /// <summary>
        /// Set the S-Bus Gateway on a PCD1/PC2.M2xx0 or a PCD3.M1xx0
        /// These devices have the ability to enable communication modules, but are not configured by the
        /// system builder. 
        /// </summary>
        /// <returns></returns>
        public static bool SetSBusGateway_PCS1Cxxx()
        {
            // Uses the same "1" gate as the other gateway setter; anything else means there is
            // nothing to do and the method reports success.
            if (iniConfig.GetValue("SbusGateway", "GatewayUsed") != "1") return true;  // No gateway configured - ok return
            SerialGatewayParameters sBusGatewayPar;
            // Only the port and timing are needed here; this method reads no PPP or Bluetooth
            // settings.
            sBusGatewayPar = GetSBusGatewayInfos(); // Get the IO Port number to use for the gateway and the timing parameters

            // Combined with non-short-circuit &=, as above, so every step of a case runs even if
            // an earlier one failed.
            bool res = true;

            #region switch for sBusGatewayPar.iPort

            // The numbering differs from SetSBusGateway_PCD3M6xx0: here 0 is rs232pgu, 2 is rs232
            // and 3 is rs485. The same configured value therefore reaches different targets
            // depending on which setter the caller picks. Any other value falls to default and
            // fails.
            switch (sBusGatewayPar.iPort)
            {
                case 0:  // RS232 PGU             
                    // Enable the standard first port of a PCD1/PC2.M2xx0 or a PCD3.M1xx0
                    res &= XMLTools.DevTool.SetStringProperty("onboardcomms", "rs232pgu", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    // The gateway is switched on by setting the enable property to "1" rather than
                    // through SetSerialGateway. The timing is applied after that.
                    res &= SetSerialTiming("onboardcomms", "rs232pgu", sBusGatewayPar.timing);
                    break;
                case 1: // on modular PCD7 for S-bus HW module 7F110
                    // socketA receives this module object unconditionally, with no emptiness
                    // check, before the gateway is enabled on it.
                    objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f110");
                    res &= XMLTools.DevTool.SetStringProperty("onboardcomms", "socketA", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    res &= SetSerialTiming("onboardcomms", "socketA", sBusGatewayPar.timing);
                    break;
                case 2:  // RS232
                    // Same enable-then-timing sequence as port 0, on the onboard rs232 port.
                    res &= XMLTools.DevTool.SetStringProperty("onboardcomms", "rs232", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    res &= SetSerialTiming("onboardcomms", "rs232", sBusGatewayPar.timing);
                    break;
                case 3:  // RS485
                    // Same sequence on the onboard rs485 port.
                    res &= XMLTools.DevTool.SetStringProperty("onboardcomms", "rs485", "gatewayserialsbus", "enabledgatewayserialsbus", "1");
                    res &= SetSerialTiming("onboardcomms", "rs485", sBusGatewayPar.timing);
                    break;
                // Unknown ports are traced only when TraceInfo is on, and always produce false.
                default:
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid S-Bus port number '{0}'", sBusGatewayPar.iPort.ToString()));
                    res = false;
                    break;
            }
            #endregion switch for sBusGatewayPar.iPort     
            return res;
        }


        #endregion S-Bus Gateway Methods
        /// <summary>
        /// Reads the PPP port configuration from the PCD configuration.
        /// </summary>
        /// <returns></returns>
        public static PPPParameters GetPPPParameters()
        {
            // These defaults (PPP not used, port 0) are exactly what callers receive from every
            // early return below.
            PPPParameters res = new PPPParameters();
            res.bPPPUsed = false;
            res.iPPPPort = 0;

            // Without a loaded pcdConfig, PPP counts as unused instead of causing an error.
            if (pcdConfig == null) return res;
            // The PortID text decides both the port number and whether PPP is considered in use.
            string PPPIn = pcdConfig.GetValue("PPP", "PortID");
            // "-1" is the explicit off value and keeps the defaults.
            if (PPPIn == "-1") return res;
            // On failure TryParse stores 0 in iPPPPort, so an empty, null or non-numeric value
            // such as "abc" still leaves port 0 and not used. A value of "110" yields port 110.
            if (!int.TryParse(PPPIn, out res.iPPPPort)) return res;
            // Any parsed integer other than -1 marks PPP as used, even one with no matching case.
            // Callers' switches reject such values through their default branch.
            res.bPPPUsed = true;
            return res;
        }


        #region PPP Methods



        /// <summary>
        /// Places the module needed for PPP on an onboard socket or slot and writes its port
        /// properties, but sets no gateway or timing. It fills only empty positions, so running it
        /// before the gateway setters lets its module choice stand there.
        /// </summary>
        public static bool SetPPP_PCD1M2xx0()
        {
            PPPParameters pppPar;
            pppPar = GetPPPParameters(); // Get the PPP port configuration
            // With PPP unused, nothing is changed and success is returned.
            if (!pppPar.bPPPUsed) return true;

            // Bluetooth on the same module decides between the Bluetooth and modem variants below.
            BluetoothParameters btPar = GetBluetoothParameters(pcdConfig);

            bool res = true;

            #region switch for pppPar.iPPPPort

            // Accepted ports are 1, 100, 101, 110 and 111. The 100 and 101 cases produce identical
            // XML, as do 110 and 111, because both ports belong to one slot module and the whole
            // module is described at once.
            switch (pppPar.iPPPPort)
            {
                case 1:  // socket A
                    // socketA is filled only when empty, unlike case 1 of SetSBusGateway_PCS1Cxxx,
                    // which overwrites it.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardcomms.socketA")))
                    {
                        // Here Bluetooth is checked on port 1, the same port that PPP was
                        // configured on.
                        if (IsBluetoothUsedOnPort(btPar, 1))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f160");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardcomms", "socketA"), "pcd7.commsmodule.pcd7f121");
                        }
                    }
                    break;
                case 100:  // PGU onslot module

                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot0")))
                    {
                        // With Bluetooth on 101, the Bluetooth variant is placed; otherwise the
                        // modem variant is placed, and only that variant gets modem2 set to 101.
                        if (IsBluetoothUsedOnPort(btPar, 101))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        }

                        // Both ports' properties, including the modem property for 100, are
                        // written whichever variant was placed.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        // Slot index 0 must match slot0.
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }
                   
                    break;

                case 101:
                    // Identical to case 100: the PPP port only selects which slot to describe, not
                    // how.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot0")))
                    {
                        // The Bluetooth check stays on 101, the slot's second port.
                        if (IsBluetoothUsedOnPort(btPar, 101))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot0"), "pcd2.commsmodule.pcd2f2210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem2", "portmodem2", "101");
                        }
                        // Both ports' properties are written whichever variant was placed.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus", "port", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "modem", "portmodem", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus", "portgateway", "100");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "serialsbus2", "port2", "101");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot0", "gatewayserialsbus2", "portgateway2", "101");
                        UpdateLabelText("onboardslots", "slot0", 0);
                    }
                    break;

                case 110:  // slot 110
                    // Same as case 100, but for slot1 with ports 110 and 111 and label index 1.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot1")))
                    {
                        // Bluetooth on 111 selects the Bluetooth variant; otherwise the modem
                        // variant with modem2 on 111 is placed.
                        if (IsBluetoothUsedOnPort(btPar, 111))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        }
                        // Both ports' properties for slot1 are written whichever variant was
                        // placed.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }
                    break;

                case 111:  // slot 111

                    // Identical to case 110, because both ports share the slot1 module.
                    if (string.IsNullOrEmpty(XMLTools.DevTool.GetSlotContents("onboardslots.slot1")))
                    {
                        if (IsBluetoothUsedOnPort(btPar, 111))
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f160");
                        }
                        else
                        {
                            objectManager.SetObjectInSlotNode(XMLTools.DevTool.GetSlotObject("onboardslots", "slot1"), "pcd2.commsmodule.pcd2f2210f121");
                            res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem2", "portmodem2", "111");
                        }
                        // Both ports' properties for slot1 are written on every fill, as in case
                        // 110.
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus", "port", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "modem", "portmodem", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus", "portgateway", "110");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "serialsbus2", "port2", "111");
                        res &= XMLTools.DevTool.SetStringProperty("onboardslots", "slot1", "gatewayserialsbus2", "portgateway2", "111");
                        UpdateLabelText("onboardslots", "slot1", 1);
                    }
                    break;


                default:
                    // Unsupported PPP ports are traced only when TraceInfo is on and always return
                    // false, with no XML change.
                    Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, String.Format("Info : Invalid PPP port number '{0}'", pppPar.iPPPPort.ToString()));
                    res = false;
                    break;
            }
            #endregion switch for pppPar.iPPPPort     
            return res;
        }
        #endregion PPP Methods


    }
}
