using System;
using System.Windows.Forms;
using ElveRo.PG5.XmlPropertyGrid;
using System.Xml;

namespace ElveRo.PG5.PropertyEditor
{
    public sealed class PropertyEditor
    {
        private static string XPathLiteral(string s)
        {
            s = s ?? string.Empty;
            if (s.IndexOf('"') < 0) return "\"" + s + "\"";
            if (s.IndexOf('\'') < 0) return "'" + s + "'";
            return "concat(\"" + s.Replace("\"", "\", '\"', \"") + "\")";
        }
        /// <summary>
        /// Dialog opened by the editor of ModemName property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sModemName">Current value of ModemName property</param>
        /// <param name="DefaultModem">Default value of ModemName property</param>
        /// <param name="sDisplayedPropertyName">Displayed name of ModemName property</param>
        /// <param name="xPropertyNode">XML node containing the property definition</param>
        /// <param name="sDeviceFilePath">File path of Device file</param>
        /// <returns>Updated value of ModemName property</returns>
        public static string ModemNameDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sModemName, object DefaultModem, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            using (ElveRo.PG5.ModemDialogs.ChooseModemDialog chooseModemDlg = new ElveRo.PG5.ModemDialogs.ChooseModemDialog())
            {

            chooseModemDlg.HelpManager = helpManager;
            chooseModemDlg.ModemName = sModemName;
            chooseModemDlg.ReadOnly = bReadOnly;

            DialogResult retVal = chooseModemDlg.ShowDialog(parentForm);
            if (retVal == DialogResult.OK)
            {
                return chooseModemDlg.ModemName;
            }
            return sModemName;
            }
        }

        /// <summary>
        /// Check the return string of the editor
        /// </summary>
        /// <param name="sModemName">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool ModemNameCheck(string sModemName)
        {
            return true;
        }

        public static string NetworkGroupsDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sNetworkGroups, object DefaultNetworkGroup, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            int nClientFlags = 0;
            int nServerFlags = 0;

            string[] values = sNetworkGroups.Split(new char[] { ';' }, 2);
            if (values.Length > 1 && values[0] != null && values[1] != null)
            {
                try
                {
                    nClientFlags = int.Parse(values[0]);
                    nServerFlags = int.Parse(values[1]);
                }
                catch(Exception )
                {
                    nClientFlags = nServerFlags = 0;
                }
            }
            ElveRo.PG5.NetworkGroupsDialog.NetworkGroupsDialog dlg = new ElveRo.PG5.NetworkGroupsDialog.NetworkGroupsDialog();
            dlg.ClientFlags = nClientFlags;
            dlg.ServerFlags = nServerFlags;
            dlg.ReadOnly = bReadOnly;
            dlg.HelpManager = helpManager;
            DialogResult retVal = dlg.ShowDialog(parentForm);
            if (retVal == DialogResult.OK)
            {
                nClientFlags = dlg.ClientFlags;
                nServerFlags = dlg.ServerFlags;
                return nClientFlags.ToString() + ";" + nServerFlags.ToString();
            }
            return sNetworkGroups;
        }

        public static bool NetworkGroupsCheck(string sValue)
        {
            return true;
        }

        /// <summary>
        /// Dialog opened by the editor of FtpServerUserNameFull property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sFtpServerUserNameFull">Current value of FtpServerUserNameFull property</param>
        /// <param name="DefaultFtpServerUserNameFull">Default value of FtpServerUserNameFull property</param>
        /// <param name="sDisplayedPropertyFtpServerUserNameFull">Displayed name of FtpServerUserNameFull property</param>
        /// <param name="xPropertyNode">XML node containing the property definition</param>
        /// <param name="sDeviceFilePath">File path of Device file</param>
        /// <returns>Updated value of FtpServerUserNameFull property</returns>
        public static string FtpServerUserNameFullDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sFtpServerUserNameFull, object DefaultFtpServerUserNameFull, string sDisplayedPropertyFtpServerUserNameFull, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            using (ElveRo.PG5.FtpServerUserNameFullDialog.FtpServerUserNameFullDialog ftpUserlDlg = new ElveRo.PG5.FtpServerUserNameFullDialog.FtpServerUserNameFullDialog())
            {

            ftpUserlDlg.HelpManager = helpManager;
            // Default values from sFtpServerUserName
            string[] sValues = sFtpServerUserNameFull.Split(new char[] { ',' }, 5);
            for (int nIndex = 0; nIndex < sValues.Length; nIndex++)
            {
                switch (nIndex)
                {
                    case 0: ftpUserlDlg.UserName = sValues[0]; break;
                    case 1: ftpUserlDlg.Password = sValues[1]; break;
                    case 2:
                        {
                            const int nPrefixLength = 2; // hexadecimal prefix is "0x"
                            int num;
                            if (sValues[2].Length > nPrefixLength && int.TryParse(sValues[2].Substring(nPrefixLength), System.Globalization.NumberStyles.AllowHexSpecifier, null, out num))
                            {
                                ftpUserlDlg.GroupeID = num;
                            }
                        }
                        break;
                    case 3:
                        {
                            const int nPrefixLength = 2; // hexadecimal prefix is "0x"
                            int num;
                            if (sValues[3].Length > nPrefixLength && int.TryParse(sValues[3].Substring(nPrefixLength), System.Globalization.NumberStyles.AllowHexSpecifier, null, out num))
                            {
                                ftpUserlDlg.RightAccess = num;
                            }
                        }
                        break;
                    case 4: ftpUserlDlg.AccessTypeReadOnly = (string.Compare(sValues[4], "rd_only", true) == 0); break;
                    default: nIndex = sValues.Length; break;
                }
            }

            // Update FTP MAX length in User dialog
            string sMAx = string.Format("Category/Item[@type=\"callback\" and Desc={0} and Value={1} and Settings/@method=\"FtpServerUserNameFull\"]/Length/@max", XPathLiteral(sDisplayedPropertyFtpServerUserNameFull), XPathLiteral(sFtpServerUserNameFull));
            XmlNode xMaxLength = xPropertyNode.SelectSingleNode(sMAx);
            int nMax;
            if (xMaxLength != null && int.TryParse(xMaxLength.Value, out nMax))
            {
                nMax -= 19;
                if (nMax < 2)
                {
                    nMax = 2;
                }
                ftpUserlDlg.LengthMax = nMax;
            }

            ftpUserlDlg.ReadOnly = bReadOnly;

            DialogResult retVal = ftpUserlDlg.ShowDialog(parentForm);
            if (!ftpUserlDlg.ReadOnly && retVal == DialogResult.OK)
            {
                if (ftpUserlDlg.UserName.Length == 0)
                {
                    sFtpServerUserNameFull = string.Empty;
                }
                else
                {
                    sFtpServerUserNameFull = string.Format("{0},{1},0x{2},0x{3}", ftpUserlDlg.UserName, ftpUserlDlg.Password, ftpUserlDlg.GroupeID.ToString("X"), ftpUserlDlg.RightAccess.ToString("X"));
                    if (ftpUserlDlg.AccessTypeReadOnly)
                    {
                        sFtpServerUserNameFull += ",rd_only";
                    }
                }
            }
            return sFtpServerUserNameFull;
            }
        }

        /// <summary>
        /// Check the return string of the editor
        /// of the property FtpServerUserNameFull
        /// </summary>
        /// <param name="sFtpServerUserNameFull">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool FtpServerUserNameFullCheck(string sFtpServerUserNameFull)
        {
            return true;
        }

        /// <summary>
        /// Dialog opened by the editor of FtpServerUserName property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sFtpServerUserName">Current value of FtpServerUserName property</param>
        /// <param name="DefaultFtpServerUserName">Default value of FtpServerUserName property</param>
        /// <param name="sDisplayedPropertyFtpServerUserName">Displayed name of FtpServerUserName property</param>
        /// <param name="xPropertyNode">XML node containing the property definition</param>
        /// <param name="sDeviceFilePath">File path of Device file</param>
        /// <returns>Updated value of FtpServerUserName property</returns>
        public static string FtpServerUserNameDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sFtpServerUserName, object DefaultFtpServerUserName, string sDisplayedPropertyFtpServerUserName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            ElveRo.PG5.FtpServerUserNameDialog.FtpServerUserNameDialog ftpUserlDlg = new ElveRo.PG5.FtpServerUserNameDialog.FtpServerUserNameDialog();

            ftpUserlDlg.HelpManager = helpManager;
            // Default values from sFtpServerUserName
            string[] sValues = sFtpServerUserName.Split(new char[] { ',' }, 5);
            for (int nIndex = 0; nIndex < sValues.Length; nIndex++)
            {
                switch (nIndex)
                {
                    case 0: ftpUserlDlg.UserName = sValues[0]; break;
                    case 1: ftpUserlDlg.Password = sValues[1]; break;
                    case 2:
                        {
                            const int nPrefixLength = 2; // hexadecimal prefix is "0x"
                            int num;
                            if (sValues[2].Length > nPrefixLength && int.TryParse(sValues[2].Substring(nPrefixLength), System.Globalization.NumberStyles.AllowHexSpecifier, null, out num))
                            {
                                ftpUserlDlg.GroupeID = num;
                            }
                        }
                        break;
                    case 3:
                        {
                            const int nPrefixLength = 2; // hexadecimal prefix is "0x"
                            int num;
                            if (sValues[3].Length > nPrefixLength && int.TryParse(sValues[3].Substring(nPrefixLength), System.Globalization.NumberStyles.AllowHexSpecifier, null, out num))
                            {
                                ftpUserlDlg.RightAccess = num;
                            }
                        }
                        break;
                    case 4: ftpUserlDlg.AccessTypeReadOnly = (string.Compare(sValues[4], "rd_only", true) == 0); break;
                    default: nIndex = sValues.Length; break;
                }
            }

            // Update FTP MAX length in User dialog
            string sMAx = string.Format("Category/Item[@type=\"callback\" and Desc={0} and Value={1} and Settings/@method=\"FtpServerUserName\"]/Length/@max", XPathLiteral(sDisplayedPropertyFtpServerUserName), XPathLiteral(sFtpServerUserName));
            XmlNode xMaxLength = xPropertyNode.SelectSingleNode(sMAx);
            int nMax;
            if (xMaxLength != null && int.TryParse(xMaxLength.Value, out nMax))
            {
                nMax -= 19;
                if (nMax < 2)
                {
                    nMax = 2;
                }
                ftpUserlDlg.LengthMax = nMax;
            }

            ftpUserlDlg.ReadOnly = bReadOnly;

            DialogResult retVal = ftpUserlDlg.ShowDialog(parentForm);
            if (!ftpUserlDlg.ReadOnly && retVal == DialogResult.OK)
            {
                if (ftpUserlDlg.UserName.Length == 0)
                {
                    sFtpServerUserName = string.Empty;
                }
                else
                {
                    sFtpServerUserName = string.Format("{0},{1},0x{2},0x{3}", ftpUserlDlg.UserName, ftpUserlDlg.Password, ftpUserlDlg.GroupeID.ToString("X"), ftpUserlDlg.RightAccess.ToString("X"));
                    if (ftpUserlDlg.AccessTypeReadOnly)
                    {
                        sFtpServerUserName += ",rd_only";
                    }
                }
            }
            ftpUserlDlg.Dispose();
            return sFtpServerUserName;
        }

        /// <summary>
        /// Check the return string of the editor
        /// of the property FtpServerUserName
        /// </summary>
        /// <param name="sFtpServerUserName">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool FtpServerUserNameCheck(string sFtpServerUserName)
        {
            return true;
        }

        /// <summary>
        /// Dialog opened by the editor of DynamicResourceAllocation property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sDynamicAllocationSettings">Current value of DynamicResourceAllocation property</param>
        /// <param name="DefaultSettings">Default value of DynamicResourceAllocation property</param>
        /// <param name="sDisplayedPropertyName">Displayed name of DynamicResourceAllocation property</param>
        /// <param name="xPopertyNode">XML node containing the property definition</param>
        /// <param name="sDeviceFilePath">File path of Device file</param>
        /// <returns>Updated value of DynamicResourceAllocation property</returns>
        public static string DynamicResourceAllocationDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sDynamicAllocationSettings, object DefaultSettings, string sDisplayedPropertyName, XmlNode xPopertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            ElveRo.PG5.DynamicMediaAllocationDialog.MediaAllocationDialog dlg = new ElveRo.PG5.DynamicMediaAllocationDialog.MediaAllocationDialog();

            string sDefaultMediaAllocationSettings = string.Empty;
            if (DefaultSettings is string)
            {
                sDefaultMediaAllocationSettings = DefaultSettings as string;
            }

            ElveRo.PG5.DynamicMediaAllocation.MediasAllocation medias = ElveRo.PG5.DynamicMediaAllocation.MediasAllocation.Parse(sDynamicAllocationSettings, sDefaultMediaAllocationSettings);
            if (medias == null)
            {
                return sDynamicAllocationSettings;
            }

            ElveRo.PG5.XMLTools.PropTool.xPropertiesRoot = (XmlElement)xPopertyNode;

            int nMaxMedia = ElveRo.PG5.XMLTools.PropTool.GetPropertyValueInt("maxregister");
            if (nMaxMedia != 0)
            {
                medias.Registers.Range.LastValue = nMaxMedia;
            }

            nMaxMedia = ElveRo.PG5.XMLTools.PropTool.GetPropertyValueInt("maxtextdb");
            if (nMaxMedia != 0)
            {
                medias.Texts.Range.LastValue = nMaxMedia;
                medias.DataBlocks.Range.LastValue = nMaxMedia;
            }

            nMaxMedia = ElveRo.PG5.XMLTools.PropTool.GetPropertyValueInt("maxramtextdb");
            if (nMaxMedia != 0)
            {
                medias.RAMTexts.Range.LastValue = nMaxMedia;
                medias.RAMDataBlocks.Range.LastValue = nMaxMedia;
            }

            nMaxMedia = ElveRo.PG5.XMLTools.PropTool.GetPropertyValueInt("maxtimercounter");
            if (nMaxMedia != 0)
            {
                medias.LastTimer.Range.LastValue = nMaxMedia;
                medias.Timers.Range.LastValue = nMaxMedia;
                medias.Counters.Range.LastValue = nMaxMedia;
            }

            nMaxMedia = ElveRo.PG5.XMLTools.PropTool.GetPropertyValueInt("maxflags");
            if (nMaxMedia != 0)
            {
                medias.LastVolatileFlag.Range.LastValue = nMaxMedia;
                medias.VolatileFlags.Range.LastValue = nMaxMedia;
                medias.Flags.Range.LastValue = nMaxMedia;
            }

            if (!string.IsNullOrEmpty(sDeviceFilePath))
            {
                ElveRo.PG5.SasmAccess.AllocatedMedia allocatedMedias = new ElveRo.PG5.SasmAccess.AllocatedMedia();
                if (allocatedMedias.GetAllocatedMedia(LanverexLib.GetLanverexPG5ApplicationDirectory(), LanverexLib.ChangeFileExtension(sDeviceFilePath, ".pcd")))
                {
                    medias.Registers.Used = allocatedMedias.UsedRegisters;
                    medias.Texts.Used = allocatedMedias.UsedTexts;
                    medias.DataBlocks.Used = allocatedMedias.UsedDBs;
                    medias.RAMTexts.Used = allocatedMedias.UsedRAMTexts;
                    medias.RAMDataBlocks.Used = allocatedMedias.UsedRAMDBs;
                    medias.Timers.Used = allocatedMedias.UsedTimers;
                    medias.Counters.Used = allocatedMedias.UsedCounters;
                    medias.VolatileFlags.Used = allocatedMedias.UsedVolatileFlags;
                    medias.Flags.Used = allocatedMedias.UsedFlags;
                }
            }
            dlg.Medias = medias;

            dlg.ReadOnly = bReadOnly;

            DialogResult retVal = dlg.ShowDialog(parentForm);
            if (retVal == DialogResult.OK)
            {
                sDynamicAllocationSettings = medias.ToString();
            }

            return sDynamicAllocationSettings;
        }

        /// <summary>
        /// Check the return string of the editor
        /// of the property DynamicResourceAllocation
        /// </summary>
        /// <param name="sValue">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool DynamicResourceAllocationCheck(string sValue)
        {
            return true;
        }
        
        /// <summary>
        /// Dialog opened by the editor of Symbols{n} property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sSymbols">Current value of Symbol{num}</param>
        /// <param name="DefaultSettings">Default value of Symbols{num}</param>
        /// <param name="sDisplayedPropertyName">Displayed name of Symbol{num}</param>
        /// <param name="xPropertyNode">Xml node containing the memory address, the size etc</param>
        /// <returns>Updated value of Symbol{num} property</returns>
        public static string SymbolEditionDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sSymbols, object DefaultSettings, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            ElveRo.PG5.IOSymbolEdition.IOSymbolEditionDialog dlg = new ElveRo.PG5.IOSymbolEdition.IOSymbolEditionDialog();

            string sDefaultSymbols;
            if (!(DefaultSettings is string))
            {
                sDefaultSymbols = string.Empty;
            }
            else
            {
                sDefaultSymbols = DefaultSettings as string;
            }

            string[] sDefaultSymbolsSplitDefinition;

            int iMediaNumber;

            string[] sSymbolsToEdit = ElveRo.PG5.IOSymbolEdition.IOSymbolDefinitionConverter.GetSymbolsDefinitionFromXmlString(sSymbols, sDefaultSymbols, sDisplayedPropertyName, xPropertyNode, out sDefaultSymbolsSplitDefinition, out iMediaNumber);

            dlg.ReadOnly = bReadOnly;
            dlg.SymbolsCount = iMediaNumber;
            dlg.SymbolsToEdit = sSymbolsToEdit;
            dlg.DefaultSymbols = sDefaultSymbolsSplitDefinition;

            DialogResult retVal = dlg.ShowDialog(parentForm);
            if (retVal == DialogResult.OK)
            {
                return dlg.UpdatedSymbolsString;
            }

            return sSymbols;
        }

        /// <summary>
        /// Check the return string of the editor
        /// of the property Symbol{num}
        /// </summary>
        /// <param name="sValue">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool SymbolEditionCheck(string sValue)
        {
            return true;
        }

        /// <summary>
        /// Dialog opened by the editor of FilePath property.
        /// </summary>
        /// <param name="parentForm">Owner window</param>
        /// <param name="sFileName">Current value of RemoteConfigFilePath property</param>
        /// <param name="DefaultSettings">Default value of RemoteConfigFilePath property</param>
        /// <param name="sDisplayedPropertyName">Displayed name of RemoteConfigFilePath property</param>
        /// <param name="xPopertyNode">XML node containing RemoteConfigFilePath property definition</param>
        /// <param name="sDeviceFilePath">File path of Device file</param>
        /// <returns>Updated value of RemoteConfigFilePath property</returns>
        public static string SNetConfigFileDialog(IWin32Window parentForm, ElveRo.PG5.HelpManagement.HelpManager helpManager, string sFileName, object DefaultSettings, string sDisplayedPropertyName, XmlNode xPopertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            ElveRo.PG5.SNetConfigFileDlg.SNetConfigFileDialog dlg = new ElveRo.PG5.SNetConfigFileDlg.SNetConfigFileDialog();
            dlg.RelativeFileName = sFileName;
            dlg.PropertyNode = xPopertyNode;
            dlg.DeviceFilePath = sDeviceFilePath;
            dlg.ShowDialog(parentForm);
            xmlUpdateIndicator.PropertyUpdated = dlg.XmlPropertiesModified;
            return dlg.RelativeFileName;
        }

        /// <summary>
        /// Check the return string of the editor
        /// of the property FilePath
        /// </summary>
        /// <param name="sValue">string value</param>
        /// <returns>true if string is valid</returns>
        public static bool SNetConfigFileCheck(string sValue)
        {
            return true;
        }
    }
}
