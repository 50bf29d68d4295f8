namespace ElveRo.PG5.LanguageManagement
{
    using System;
    using System.Xml;
    using System.Collections;
    using System.Windows.Forms;
    using ElveRo.PG5.IniHandler;
    using Syncfusion.Windows.Forms.Tools;
    using Syncfusion.Windows.Forms.Tools.XPMenus;
    using System.Diagnostics;
    using ElveRo.PG5.LanguageManagement;

    public class LanguageManager
    {
        static SortedList dictionaryList;

        static string sLanguageName;
        IniStructure dictionary;
        IniStructure baseDictionary;

        static LanguageManager()
        {
            dictionaryList = new SortedList();
            IniStructure ini = IniStructure.ReadIni(Application.StartupPath + @"\Basis.saiatext");
            dictionaryList.Add(LM_Global.sBASISDICTIONARY, ini);
            sLanguageName = LM_Global.sDEFAULTLANGUAGE;
        }

        /// <summary>
        /// Constructor. Read dictionary (Language file) from disk
        /// The filename is equal to the assembly name.
        /// </summary>
        /// <param name="Object">used to get the assembly name</param>
        public LanguageManager(Object Object)
        {
            string filename = GetLanguageFileName(Object);
            int index = dictionaryList.IndexOfKey(filename);
            if(index >= 0)
            {
                dictionary = (IniStructure)dictionaryList.GetByIndex(index);
            }
            else
            {
                string sFullPath = Application.StartupPath + System.IO.Path.DirectorySeparatorChar + filename;
                dictionary = IniStructure.ReadIni(sFullPath);
                if (dictionary == null)
                {
                    dictionary = new IniStructure();
                }
                dictionaryList.Add(filename, dictionary);
            }

            index = dictionaryList.IndexOfKey(LM_Global.sBASISDICTIONARY);
            if(index >= 0)
            {
                baseDictionary = (IniStructure)dictionaryList.GetByIndex(index);
            }
            else
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceError, "Error : Basis dictionary not defined");
            }
        }

        /// <summary>
        /// Overloaded constructor. Read dictionary (Language file) from disk
        /// </summary>
        /// <param name="filename">language file name</param>
        public LanguageManager(string filename)
        {
            int index = dictionaryList.IndexOfKey(filename);
            if (index >= 0)
            {
                dictionary = (IniStructure)dictionaryList.GetByIndex(index);
            }
            else
            {
                dictionary = IniStructure.ReadIni(Application.StartupPath + "\\" + filename);
                if (dictionary == null)
                {
                    dictionary = new IniStructure();
                }
                dictionaryList.Add(filename, dictionary);
            }

            index = dictionaryList.IndexOfKey(LM_Global.sBASISDICTIONARY);
            if (index >= 0)
            {
                baseDictionary = (IniStructure)dictionaryList.GetByIndex(index);
            }
            else
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceError, "Error : Basis dictionary not defined");
            }
        }

        /// <summary>
        /// static method. Generate the languagefile name from the assembly
        /// </summary>
        /// <param name="Object">used to get the assembly name</param>
        /// <returns>language file name</returns>
        public static string GetLanguageFileName(Object Object)
        {
            string fullname = Object.GetType().Assembly.ToString();
            string assemblyName = fullname.Substring(0, fullname.IndexOf(","));

            if(string.IsNullOrEmpty(assemblyName))
            {
                return string.Empty;
            }

            return assemblyName + LM_Global.sLANGUAGEFILEEXTENSION;
        }

        public static string Language
        {
            get { return sLanguageName; }
            set { sLanguageName = value; }
        }

        /// <summary>
        /// method. Write dictionary (Language file) to disk
        /// </summary>
        /// <param name="filename">language file name</param>
        public void SetControlLanguage(string filename)
        {
            IniStructure.WriteIni(dictionary, Application.StartupPath + "\\" + filename, LM_Global.sLANGUAGETEXTHEADER);
        }

        /// <summary>
        /// method to write the language file with a new node or to reset the control texts according
        /// to the data in the language file. The data updated are control.Text, MainToolbar.Text, DockingManager.HeaderLabele.
        /// If the current node is not defined it will be written to the language file.
        /// </summary>
        /// <param name="mainControl">referenece to main control</param>
        /// <param name="mainFrameBar">referenece to MainFrameBar</param>
        /// <param name="dockingManager">referenece to DockingManager</param>
		/// <param name="contextMenu">referenece to ContextMenu</param>

        public void SetControlLanguage(Control mainControl, MainFrameBarManager mainFrameBar, DockingManager dockingManager, ContextMenu contextMenu)
        {

            if (mainControl == null)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceError, "Error : main control not defined");
                return;
            }

            if (dictionary.CategoryExist(mainControl.Name))
            {
                //the category exist.
                UpdateControlLanguage(mainControl, mainControl.Name);
                if (mainFrameBar != null)
                {
                    UpdateFrameBarLanguage(mainFrameBar, mainControl.Name);
                }
                if (dockingManager != null)
                {
                    UpdateDockingManagerLanguage(dockingManager, mainControl.Name);
                }
                if (contextMenu != null)
                {
                    UpdateContextMenuLanguage(contextMenu, mainControl.Name, mainControl.Name);
                }

            }
            else
            {
                //the category does not exist. This mean that the language structure must
                //be created. The main form is updated with the original text (ENGLISH)
                CreateControlLanguage(mainControl);
                if (mainFrameBar != null)
                {
                    CreateFrameBarLanguage(mainFrameBar, mainControl.Name);
                }
                if (dockingManager != null)
                {
                    CreateDockingManagerLanguage(dockingManager, mainControl.Name);
                }
                if (contextMenu != null)
                {
                    CreateContextMenuLanguage(contextMenu, mainControl.Name, mainControl.Name);
                }

                string sFullPath = Application.StartupPath + System.IO.Path.DirectorySeparatorChar + GetLanguageFileName(mainControl);
                IniStructure.WriteIni(dictionary, sFullPath, LM_Global.sLANGUAGETEXTHEADER);
            }

        }
        public void SetControlLanguage(Control mainControl, DockingManager dockingManager)
        {
            SetControlLanguage(mainControl, null, dockingManager, null);
        }

        public void SetControlLanguage(Control mainControl, MainFrameBarManager mainFrameBar)
        {
            SetControlLanguage(mainControl, mainFrameBar, null, null);
        }

        public void SetControlLanguage(Control mainControl, ContextMenu contextMenu)
        {
            SetControlLanguage(mainControl, null, null, contextMenu);
        }

        public void SetControlLanguage(Control mainControl)
        {
            SetControlLanguage(mainControl, null, null, null);
        }
        /// <summary>
        /// method to get a message from the predifined basis Category messages
        /// 1) if sMessage starts wiht an '@' the message will be retreived from
        /// the message category, if not the sMessage is used as a formatted message.
        /// 2) if sMessage starts wiht an '@B.' the message will be retreived from
        /// the message category in the basis language file, if not the sMessage 
        /// is used as a formatted message.
        /// </summary>
        /// <param name="sMessage">key or formatted message</param>
        /// <returns>resultant (translated) message</returns>
        public string GetMessage(string sMessage)
        {
            string str;
            if(sMessage.IndexOf('@') == 0)
            {
                //the message has to be obtained from the message table
				if(sMessage.IndexOf("@B.") == 0)
				{
					str = GetLanguageString(LM_Global.sCATEGORYMESSAGE, sMessage.Remove(0,3), DictionarySource.Basis);
					if(str == null)
					{
						str = sMessage.Remove(0,3);
					}
				}
				else
				{
					str = GetLanguageString(LM_Global.sCATEGORYMESSAGE, sMessage.Remove(0,1), DictionarySource.Assembly);
					if(str == null)
					{
						str = sMessage.Remove(0,1);
					}
				}

            }
            else
            {
                str = sMessage;
            }
            return str.Replace("\\r\\n", System.Environment.NewLine);
        }
 
        /// <summary>
		/// Retreive the right Node from the node list defined as attribute using lang
		/// </summary>
		/// <param name="node">Xml node</param>
		/// <param name="childName">List of nodes</param>
		/// <returns>Expected node</returns>
		public XmlNode GetXmlNode(XmlNode node, string childName)
		{
			XmlNodeList ChildList = node.SelectNodes(String.Format("{0}[@lang='{1}']", childName, CurrentLanguage));
			if(ChildList.Count == 0)
			{
				return node.SelectSingleNode(childName);
			}
			else
			{
				if (ChildList.Count >1)
				{
					Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, "Warning : More than one node has the same language");
				}
				return ChildList[0];
			}
		}


        public string GetMessage(string sCategory, string sMessage)
        {
            string str;

            if (sMessage.IndexOf("@B.") == 0)
            {
                str = GetLanguageString(sCategory, sMessage.Remove(0, 3), DictionarySource.Basis);
                if (str == null)
                {
                    str = sMessage.Remove(0, 3);
                }
            }
            else
            {
                str = GetLanguageString(sCategory, sMessage, DictionarySource.Assembly);
                if (str == null)
                {
                    str = sMessage;
                }
            }

            return str.Replace("\\r\\n", System.Environment.NewLine);
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <param name="defaultButton">Default button when shown</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon, defaultButton);
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <param name="defaultButton">Default button when shown</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg), GetMessage(sTitel), buttons, icon, defaultButton);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon, defaultButton);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg1">paramater used in formatted message</param>
        /// <param name="arg2">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <param name="defaultButton">Default button when shown</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg1, object arg2, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg1, arg2), GetMessage(sTitel), buttons, icon, defaultButton);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon, defaultButton);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="args">array of parameter used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <param name="defaultButton">Default button when shown</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object[] args, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), args), GetMessage(sTitel), buttons, icon, defaultButton);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon, defaultButton);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon);
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg), GetMessage(sTitel), buttons, icon);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg1">paramater used in formatted message</param>
        /// <param name="arg2">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg1, object arg2, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg1, arg2), GetMessage(sTitel), buttons, icon);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="args">array of parameter used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object[] args, string sTitel, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), args), GetMessage(sTitel), buttons, icon);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons, icon);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, string sTitel, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons);
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg, string sTitel, MessageBoxButtons buttons)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg), GetMessage(sTitel), buttons);
            }
            catch(Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg1">paramater used in formatted message</param>
        /// <param name="arg2">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg1, object arg2, string sTitel, MessageBoxButtons buttons)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg1, arg2), GetMessage(sTitel), buttons);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="args">array of parameter used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <param name="buttons">MessageBoxButttons</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object[] args, string sTitel, MessageBoxButtons buttons)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), args), GetMessage(sTitel), buttons);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel), buttons);
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, string sTitel)
        {
            return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel));
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg, string sTitel)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg), GetMessage(sTitel));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel));
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg1">paramater used in formatted message</param>
        /// <param name="arg2">paramater used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg1, object arg2, string sTitel)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg1, arg2), GetMessage(sTitel));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel));
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="args">array of parameter used in formatted message</param>
        /// <param name="sTitel">title. this can be a key or simple a string</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object[] args, string sTitel)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), args), GetMessage(sTitel));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage), GetMessage(sTitel));
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage)
        {
            return MessageBox.Show(owner, GetMessage(sMessage));
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg">paramater used in formatted message</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage));
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="arg1">paramater used in formatted message</param>
        /// <param name="arg2">paramater used in formatted message</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object arg1, object arg2)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), arg1, arg2));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage));
            }
        }

        /// <summary>
        /// method to translate message and displayed it on a standard MessageBox
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="sMessage">key or formatted message</param>
        /// <param name="args">array of parameter used in formatted message</param>
        /// <returns></returns>
        public System.Windows.Forms.DialogResult Show(IWin32Window owner, string sMessage, object[] args)
        {
            try
            {
                return MessageBox.Show(owner, string.Format(GetMessage(sMessage), args));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Error in formating message ('{0}').", ex.Message));
                return MessageBox.Show(owner, GetMessage(sMessage));
            }
        }

        /// <summary>
        /// Used to get the current language
        /// </summary>
        public string CurrentLanguage
        {
            get { return sLanguageName; }
        }

        /// <summary>
        /// Used to get the available languages
        /// </summary>
        public string[] AvailableLanguages
        {
            get
            {
                ArrayList languageList = new ArrayList();
                try
                {
                    string availableLanguages = baseDictionary.GetValue(LM_Global.sCATEGORYLANGUAGE, LM_Global.sKEYLANGUAGESLIST);
                    string[] tempLanguages = availableLanguages.Split(new char[] {','});

                    foreach (string sLanguage in tempLanguages)
                    {
                        if (sLanguage.Length == 2)
                            languageList.Add(sLanguage);
                    }
                }
                catch(Exception ex)
                {
                    Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, string.Format("Warning : Get language list failed ('{0}').", ex.Message));
                }
                finally
                {
                    if (languageList.Count == 0)
                    {
					    languageList.Add(LM_Global.sDEFAULTLANGUAGE);
                    }
                }
                return (string[])languageList.ToArray(typeof(string));
            }
        }
	
		private void UpdateControlLanguage(Control mainControl, string sMainControlName) 
		{
            if (string.IsNullOrEmpty(mainControl.Name))
			{
				Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, "Warning : Main control main control name not set");
				if(! (mainControl is ToolStripPanel) && ! (mainControl is MdiClient))
				{
					return;
				}
			}

			//Form text
            string str = GetLanguageString(sMainControlName, mainControl.Name);
			if(!string.IsNullOrEmpty(str))
			{
				mainControl.Text = str;
			}


            if (mainControl is Form && ((Form)mainControl).Menu != null)
			{
				UpdateMainMenu(((Form)mainControl).Menu, sMainControlName);
			}

			if (mainControl.ContextMenu != null)
			{
				UpdateContextMenu(mainControl, sMainControlName);
			}

			if (mainControl.ContextMenuStrip != null)
			{
                UpdateContextMenuStrip(mainControl, sMainControlName);
			}


            if (mainControl.Name != sMainControlName && mainControl.GetType().GetMethod("SetLanguage") != null) 
			{
				mainControl.GetType().GetMethod("SetLanguage").Invoke(mainControl, null);
				return;
			}

			if(mainControl is ToolStrip)
			{
				ToolStrip toolStrip = (ToolStrip)mainControl;
				foreach(ToolStripItem item in toolStrip.Items)
				{
					if (item is ToolStripButton)
					{
						if(item.Name == "btErrors" || item.Name == "btWarnings" || item.Name == "btMessages")
						{
							string[] tmp = item.Text.Split(' ');
							item.Text = String.Format("{0} {1}", tmp[0], GetLanguageString(sMainControlName, item.Name) );
						}
						else
						{
							string str2 = this.GetLanguageString(sMainControlName, item.Name);
							item.Text = str2 != null ? str2 : item.Text;
						}
					}
   
					if (item is ToolStripLabel)
					{
						str = GetLanguageString(sMainControlName, item.Name);
						item.Text = str != null ? str : item.Text;
					}


					if(item is ToolStripDropDownButton)
					{
						str = GetLanguageString(sMainControlName, item.Name);
						item.Text = str != null ? str : item.Text;
						ToolStripDropDownButton dbutton = (ToolStripDropDownButton)item;
						foreach(ToolStripItem dbutItem in dbutton.DropDownItems)
						{
							str = GetLanguageString(sMainControlName, dbutItem.Name);
							dbutItem.Text = str != null ? str : dbutItem.Text;
						}
					}
				}
			}
			else
			{
				//Search in ALL controls of Form
				foreach(Control c in mainControl.Controls)
				{
					UpdateControlLanguage(c, sMainControlName);
				}
			}
		}

		private void UpdateContextMenuStrip(Control mainControl, string sMainControlName) 
		{
			foreach (ToolStripItem item in mainControl.ContextMenuStrip.Items) 
			{
				string str = GetLanguageString(mainControl.Name, item.Name);
				item.Text = str != null ? str : item.Text;
			}
		}
    
        private void UpdateMainMenu(MainMenu mainMenu, string sMainControlName)
        {
			Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, "Warning : Translation not implemented for mainMenu");
        }
		


        private void UpdateFrameBarLanguage(MainFrameBarManager mainFrameBar, string sMainControlName)
        {
            string Localization = string.Empty;
			foreach (BarItem item in (ArrayList)mainFrameBar.Items)
			{
                Localization = GetLanguageString(sMainControlName, item.ID);
                if (Localization != null)
                {
                    item.Text = Localization;
                }

                Localization = GetLanguageString(sMainControlName, item.ID + LM_Global.sTOOLTIP);
                if (Localization != null)
                {
                    item.Tooltip = Localization;
                }
            }
        }

        private void UpdateDockingManagerLanguage(DockingManager dockingManager,string sMainControlName)
        {
            string Localization = string.Empty;
            IEnumerator enumerator = dockingManager.Controls;
            while(enumerator.MoveNext())
            {
                Control dockingControl = enumerator.Current as Control;
                if(dockingControl != null)
                {
                    Localization = GetLanguageString(sMainControlName, dockingControl.Name + LM_Global.sDOCKLABEL);
                    if (Localization != null)
                    {
                        dockingManager.SetDockLabel(dockingControl, Localization);
                    }
					if(dockingControl.GetType().GetMethod("SetLanguage") != null) 
					{
						dockingControl.GetType().GetMethod("SetLanguage").Invoke(dockingControl, null);
					}
                }
            }
        }

        private void UpdateContextMenu(Control mainControl, string sMainControlName)
        {
			UpdateContextMenuLanguage(mainControl.ContextMenu, sMainControlName, mainControl.Name);
        }

		private void UpdateContextMenuLanguage(ContextMenu contextMenu, string sMainControlName, string sMenuControlName)
		{
			string key = string.Empty;
			foreach (MenuItem menuItem in contextMenu.MenuItems)
			{
				key = sMenuControlName + LM_Global.sCONTEXTMENU + menuItem.Index.ToString();
				key = GetLanguageString(sMainControlName, key);
				if (key != null)
				{
					menuItem.Text = key;
				}
            }
		}

        private string GetLanguageString(string sCategory, string sKey, DictionarySource source)
        {
            string str = null;
            switch (source)
            {
                case DictionarySource.BasisAndAssembly:
                     if (dictionary != null)
                    {
                        str = dictionary.GetValue(sCategory, sKey + "." + sLanguageName);
                        if(str != null)
                        {
                            break;
                        }
                    }
                     if (baseDictionary != null)
                    {
                        str = baseDictionary.GetValue(sCategory, sKey + "." + sLanguageName);
                    }
                    break;

                case DictionarySource.Basis:
                    if (baseDictionary != null)
                    {
                        str = baseDictionary.GetValue(sCategory, sKey + "." + sLanguageName);
                    }
                    break;

                case DictionarySource.Assembly:
                    if (dictionary != null)
                    {
                        str = dictionary.GetValue(sCategory, sKey + "." + sLanguageName);
                    }
                   break;
             }

            return str;
        }

        public string GetErrorMessage(string ID)
		{
			return GetLanguageString("ErrorCodes", ID); 
		}

        private string GetLanguageString(string sCategory, string sKey)
        {
            return GetLanguageString(sCategory, sKey, DictionarySource.BasisAndAssembly);
        }

        private void SetLanguageString(string sCategory, string sKey, string sEntry)
        {
            dictionary.AddValue(sCategory, sKey + ".en", sEntry);
        }
        
        private void CreateControlLanguage(Control mainControl)
        {
            dictionary.AddCategory(mainControl.Name);
            SetLanguageString(mainControl.Name, mainControl.Name, mainControl.Text);
            CreateControlEntry(mainControl, mainControl.Name);
        }

        //search for items that may be translated. because were in an aggregate method 
        //call make a recurse call
		private void CreateControlEntry(Control mainControl, string sMainControlName) 
		{
			if (!string.IsNullOrEmpty(mainControl.Text) && !string.IsNullOrEmpty(mainControl.Name))
			{
				SetLanguageString(sMainControlName, mainControl.Name, mainControl.Text);
			}


			if (mainControl is Form) 
			{
				CreateMainMenuEntries(((Form)mainControl).Menu, sMainControlName);
			}

			if (mainControl.ContextMenu != null) 
			{
				CreateContextMenuEntries(mainControl, sMainControlName);
			}

			if (mainControl.Name != sMainControlName && mainControl.GetType().GetMethod("SetLanguage") != null) 
			{
				mainControl.GetType().GetMethod("SetLanguage").Invoke(mainControl, null);
				return;
			}

			foreach (Control c in mainControl.Controls) 
			{
				CreateControlEntry(c, sMainControlName);
			}
		}

		private void CreateMainMenuEntries(MainMenu mainMenu, string sMainControlName) 
		{
			Trace.WriteLineIf(LM_Global.LanguageManagerSwitch.TraceWarning, "Warning : Translation not implemented for mainMenu");
		}

		private void CreateFrameBarLanguage(MainFrameBarManager mainFrameBar, string sMainControlName)
		{
			foreach (BarItem item in (ArrayList)mainFrameBar.Items)
			{
				
				if(!string.IsNullOrEmpty(item.Text))
				{
					SetLanguageString(sMainControlName, item.ID, item.Text);
				}
				if(!string.IsNullOrEmpty(item.Tooltip))
				{
					SetLanguageString(sMainControlName,item.ID + LM_Global.sTOOLTIP, item.Tooltip);
				}
			}
		}

		private void CreateDockingManagerLanguage(DockingManager dockingManager, string sMainControlName)
		{
			IEnumerator enumerator = dockingManager.Controls;
			while(enumerator.MoveNext())
			{
				Control dockingControl = enumerator.Current as Control;
				if(dockingControl != null)
				{
					SetLanguageString(sMainControlName, dockingControl.Name + LM_Global.sDOCKLABEL, dockingManager.GetDockLabel(dockingControl));
					if(dockingControl.GetType().GetMethod("SetLanguage") != null) 
					{
						dockingControl.GetType().GetMethod("SetLanguage").Invoke(dockingControl, null);
					}
				}
			}
		}

		private void CreateContextMenuEntries(Control mainControl, string sMainControlName)
		{
            CreateContextMenuLanguage(mainControl.ContextMenu, sMainControlName, mainControl.Name);
        }

         private void CreateContextMenuLanguage(ContextMenu contextMenu, string sMainControlName, string sMenuControlName)
		{
            foreach (MenuItem menuItem in contextMenu.MenuItems)
			{
				SetLanguageString(sMainControlName, sMenuControlName + LM_Global.sCONTEXTMENU + menuItem.Index.ToString(),menuItem.Text);
			}
		}


    }
}
