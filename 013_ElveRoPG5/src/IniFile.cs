using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic; 


namespace ElveRo.PG5
{
		#region IniFile

		/// <summary>
		/// The IniFIle class is used to store data in a inifile format.
		/// This class is optimized for speed; it holds the data in memory
		/// in order to speed up writings.
		/// </summary>
		public class IniFile
		{
				/// <summary>
				/// Constructor for the IniFile class.
				/// </summary>
				public IniFile() {}

				protected struct ENTRYVALUE
				{
						public string sEntry;
						public string sValue;
				}

				protected struct SECTION
				{
						public string sSection;
						public List<ENTRYVALUE> listEntries;
				}
				
				/// <summary>
				/// Skips all the whitespaces from the string passed, its used mainly
				/// for the Read() member function.
				/// </summary>
				/// <param name="ix">Index where to start skipping whitespaces</param>
				/// <returns>an integer, the index of the first nonwhitespace
				/// -1 if theres no nonwhite space in the string.</returns>
				protected int skipwhite(int ix)																//			 o	returns -1 if there are no nonwhitespaces
				{
						while (true)
						{
								if (ix >= m_sLine.Length) return -1;					//			 o	returns index of first nonwhitespace
								char ch = m_sLine[ix];
								if (!char.IsWhiteSpace(ch)) break;
								ix++;
						}
						return ix;
				}

				/// <summary>
				/// Trims the whitepaces from the string passed, its mainly used
				/// by the read() member function.
				/// </summary>
				/// <param name="sb">StringBuilder object to trim</param>
				protected void trimwhite(ref StringBuilder sb)												//			 o	flushes leading & trailing whitespaces
				{
						int i = 0;
						i = sb.Length;
						for (; i > 0; i--)
						{
								if (!char.IsWhiteSpace(sb[i-1])) break;
						}
						if (i < sb.Length) sb.Remove(i, sb.Length - i);

						i = 0;
						for (; i < sb.Length; i++)
						{
								if (!char.IsWhiteSpace(sb[i])) break;
						}
						if (i > 0) sb.Remove(0, i);
				}

				protected void readOldLinFileLicense(StreamReader sr)
				{	//			 o	previous line file format: [License] section, except last entry (=Text)
						//			   	-	text lines can not be left trimmed because of numbered lists!
						//			   	-	it may contain textlines having an '=' char!
						//			   	-	every line all the way to the next section start ([...]) is a part of the license text
						//			 o	PG5 ini file also has [License] section, but whole text is in one line!

						m_sbTemp.Length = 0;									//			 o	we accumulate all this lines into one string
						while (true)
						{
								long	position = sr.BaseStream.Position;
								m_sLine			 = sr.ReadLine();
								if (m_sLine == null) break;
								int		ix				 = skipwhite(0);				//		- delete text line once
								if (ix < 0)
								{
										m_nLine++;
										break;							//		- next line is empty
								}

								int		ixFormula	 = m_sLine.IndexOf('=', ix);
								if (ixFormula > 0 || m_sLine[ix] == '[')
								{
										m_bLinePending = true;
										break;							//		- next line has '=' or "[" and hence reads into next section [...]
								}

								m_nLine++;												//	ok	we're still reading license text lines
								if (m_sbTemp.Length > 0) m_sbTemp.Append('\n');
								m_sbTemp.Append(m_sLine);
								WelriLia.TrimRight(ref m_sbTemp);	//			 o	trim right only
						}
						if (m_sbTemp.Length > 0)
						{
								ENTRYVALUE	EV				= new ENTRYVALUE();
								EV.sEntry							= "Text";																					//		- collected text is added in new entry
								EV.sValue							= m_sbTemp.ToString();														//		  at the end of last section added before
								m_listSections[m_listSections.Count - 1].listEntries.Add(EV);
						}
				}

				/// <summary>
				/// Reads data into the IniFile object from a file
				/// </summary>
				/// <param name="sPath">path where to read the data from.</param>
				/// <returns>true if the function succedes, false otherwise</returns>
				public bool Read(string sPath)
				{
						m_sPath = sPath;
						bool		bFirstSectionIsLicense	 = (string.Compare(Path.GetExtension(sPath), ".lin", true) == 0);
						m_sbFileComment.Length						 = 0;
						m_sbTemp.Length										 = 0;
						//Clear() area
						m_listSections.Clear();
						m_bLinePending = false;

						try
						{
								m_nLine = 0;
								using (StreamReader sr = new StreamReader(sPath, Encoding.Default, false, 1024))
								{
										bool	bFileCommentStarted		 = true;
										while (true)
										{
												if (m_bLinePending) m_bLinePending = false;
												else m_sLine	 = sr.ReadLine();
												if (m_sLine == null) break;
												m_nLine++;

												int	i	 = skipwhite(0);
												if (i == -1) continue;
												char ch = m_sLine[i];
												if (ch == '#' || ch == ';')
												{
														if (bFileCommentStarted)
														{
																m_sbFileComment.Append(m_sLine);
																m_sbFileComment.Append("\n");
														}
												}
												else
												{
														bFileCommentStarted = false;

														//Section Start
														if (m_sLine[i] == '[')
														{
																i = skipwhite(i + 1);

																int j = m_sLine.IndexOf(']', i);
																if (j != -1)
																{
																		m_sbTemp.Length = 0;
																		m_sbTemp.Append(m_sLine, i, j - i);
																		trimwhite(ref m_sbTemp);

																		SECTION S				 = new SECTION();
																		S.sSection			 = m_sbTemp.ToString();
																		S.listEntries		 = new List<ENTRYVALUE>();

																		m_listSections.Add(S);
																		if (bFirstSectionIsLicense)
																		{
																				if (string.Compare(S.sSection, "License", true) != 0)
																						if (string.Compare(S.sSection, "Licence", true) != 0) continue;
																				readOldLinFileLicense(sr);						//			 o	Special treatment for very first section [License] in Old Line file format and for Property Generator Blocks.lin
																				bFirstSectionIsLicense	= false;
																		}
																}
														}
														else  //entry
														{
																if (m_listSections.Count == 0) continue;	//	omit if section is missing

																int	ixFormula	 = m_sLine.IndexOf('=', i);
																if (ixFormula != -1)
																{
																		ENTRYVALUE	EV	 = new ENTRYVALUE();

																		m_sbTemp.Length = 0;
																		m_sbTemp.Append(m_sLine, i, ixFormula - i);
																		trimwhite(ref m_sbTemp);
																		EV.sEntry				= m_sbTemp.ToString();
																		m_sbTemp.Length = 0;
																		m_sbTemp.Append(m_sLine, ixFormula + 1, m_sLine.Length - ixFormula - 1);
																		trimwhite(ref m_sbTemp);
																		EV.sValue				= m_sbTemp.ToString();

																		m_listSections[m_listSections.Count - 1].listEntries.Add(EV);
																}
														}
												}
										}		// end while(true) (reading lines)
								}			// end using()
						}
						catch (Exception)
						{
								return false;
						}
						return true;
				}

				/// <summary>
				/// Writes the data in the IniFile object to file.
				/// </summary>
				/// <param name="sPath">path to the file.</param>
				/// <returns>true is writing succeded, false otherwise.</returns>
				public bool Write(string sPath)
				{
						if (m_listSections == null) return false;

						m_sPath = sPath;
						try
						{
								using (StreamWriter sr = new StreamWriter(sPath, false, Encoding.Default))
								{
										if (m_sbFileComment != null && m_sbFileComment.Length > 0)
										{
												sr.Write(m_sbFileComment.ToString());
												sr.WriteLine();
										}

										for (int ix = 0; ix < m_listSections.Count; ix++)
										{
												m_sbTemp.Length	 = 0;
												m_sbTemp.Append('[');
												m_sbTemp.Append(m_listSections[ix].sSection);
												m_sbTemp.Append(']');
												sr.WriteLine(m_sbTemp.ToString());

												List<ENTRYVALUE> listEntries = m_listSections[ix].listEntries;
												for (int ix2 = 0; ix2 < listEntries.Count; ix2++)
												{
														m_sbTemp.Length	 = 0;
														m_sbTemp.Append(listEntries[ix2].sEntry);
														m_sbTemp.Append('=');
														m_sbTemp.Append(listEntries[ix2].sValue);
														sr.WriteLine(m_sbTemp.ToString());
												}
												sr.WriteLine();
										}
										sr.Close();
								}
						}
						catch (Exception)
						{
								return false;
						}
						return true;
				}

				/// <summary>
				/// Sets the file comment
				/// </summary>
				/// <param name="sFileComment">string to be used as tile comment.</param>
				/// <returns></returns>
				public bool SetFileComment(string sFileComment)
				{
						m_sbFileComment.Length	 = 0;
						if (sFileComment == null || sFileComment.Length == 0) return true;

						if (sFileComment[0] != '#' && sFileComment[0] != ';') return false;

						m_sbFileComment.Append(sFileComment);
						WelriLia.TrimRight(ref m_sbFileComment);							//	not trim left because it may have some indentation!
						m_sbFileComment.Append("\n");										//	s should be single line in any format

						return true;
				}

				/// <summary>
				/// Sets an entry value section
				/// </summary>
				/// <param name="sSection">section where to set the entry.</param>
				/// <param name="sEntry">entry to set value to.</param>
				/// <param name="sValue">value being set.</param>
				/// <returns> index of the entry if succesfull, -1 otherwise.</returns>
				public int SetEntryValue(string sSection, string sEntry, string sValue)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection < 0) ixSection = AddSection(sSection);

						return SetEntryValue(ixSection, sEntry, sValue);
				}

				public int SetEntryValue(int ixSection, string sEntry, string sValue)
				{
						if (ixSection < 0 || ixSection >= m_listSections.Count) return -1;

						ENTRYVALUE	EV	 = new ENTRYVALUE();
						EV.sValue				 = sValue;
						int ix	= GetEntryIndex(ixSection, sEntry);
						if (ix >= 0)
						{	//	update existing entry
								EV.sEntry				 = m_listSections[ixSection].listEntries[ix].sEntry;
								if (sEntry != EV.sEntry) EV.sEntry = sEntry;	//	ignore case, but use new entry name!
								m_listSections[ixSection].listEntries[ix]	= EV;
						}
						else
						{	//	add new entry
								EV.sEntry				 = sEntry;
								ix							 = m_listSections[ixSection].listEntries.Count;
								m_listSections[ixSection].listEntries.Add(EV);
						}
						return ix;
				}

				/// <summary>
				/// Adds a section to the iniFile object, if the section already
				/// exists, then that index is returned.
				/// </summary>
				/// <param name="sSection">section name to be added if possible</param>
				/// <returns>this int is negative if the section can't be added, or
				/// the index of the section if it exists or is added</returns>
				public int AddSection(string sSection)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection < 0)
						{
								if (m_listSections == null) m_listSections = new List<SECTION>();

								SECTION S					 = new SECTION();
								S.sSection				 = sSection;
								S.listEntries			 = new List<ENTRYVALUE>();
								ixSection					 = m_listSections.Count;

								m_listSections.Add(S);
						}
						return ixSection;
				}

				public bool RemoveSection(string sSection)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection >= 0)
						{
								m_listSections.RemoveAt(ixSection);
								return true;
						}
						return false;
				}

				public bool RemoveEntry(string sSection, string sEntry)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection >= 0)
						{
								int nEntry	 = GetEntryIndex(ixSection, sEntry);
								if (nEntry >= 0)
								{
										List<ENTRYVALUE>	listEntries	 = m_listSections[ixSection].listEntries;
										listEntries.RemoveAt(nEntry);
										return true;
								}
						}
						return false;
				}

				/// <summary>
				/// Gets the path of the file
				/// </summary>
				/// <returns>Returns the path</returns>
				public string GetPath()								
				{
						return m_sPath;
				}

				///<summary>
				///Gets file comment of the iniFile object
				///</summary>
				///<returns>the file comment of the inifile, defaults
				///to an empty string</returns>
				public string GetFileComment()
				{
						if (m_sbFileComment == null) return string.Empty;

						return m_sbFileComment.ToString();
				}

				/// <summary>
				/// Returns the number of sections in this inifile object.
				/// </summary>
				/// <returns>the number of sections in the inifile</returns>
				public int GetNumSections()							
				{
						if (m_listSections == null) return -1;

						return m_listSections.Count;
				}

				/// <summary>
				/// Returns the number of entries inside a section.
				/// </summary>
				/// <param name="sSection">Section name to count entries from.</param>
				/// <returns>Number of entries in the section</returns>
				public int GetNumEntries(string sSection)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection < 0) return -1;

						return m_listSections[ixSection].listEntries.Count;
				}

				/// <summary>
				/// Returns the number of entries in a section.
				/// </summary>
				/// <param name="ixSection">Index of the section.</param>
				/// <returns>Number of entries in the section.</returns>
				public int GetNumEntries(int ixSection)		
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count) return m_listSections[ixSection].listEntries.Count;
						return -1;
				}

				/// <summary>
				/// Returns the index of a named section.
				/// </summary>
				/// <param name="sSection">name of the section to get the index of.</param>
				/// <returns>Index of the section.</returns>
				public int GetSectionIndex(string sSection)
				{
						if (m_listSections != null)
						{
								for (int i = 0; i < m_listSections.Count; i++)
								{
										if (string.Compare(sSection, m_listSections[i].sSection, true) == 0) return i;	//	Case insensitive compare
								}
						}
						return -1;
				}

				/// <summary>
				/// Gets the index of a named entry.
				/// </summary>
				/// <param name="ixSection">index of the section</param>
				/// <param name="sEntry">name of the entry.</param>
				/// <returns>The index of the entry.</returns>
				public int GetEntryIndex(int ixSection, string sEntry)
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count)
						{
								List<ENTRYVALUE> listEntries = m_listSections[ixSection].listEntries;
								for (int ix = 0; ix < listEntries.Count; ix++)
								{
										if (string.Compare(sEntry, listEntries[ix].sEntry, true) == 0) return ix;	//			 o	Case insensitive compare
								}
						}
						return -1;
				}

				/// <summary>
				/// Gets the index of a named entry.
				/// </summary>
				/// <param name="sSection">name of the section</param>
				/// <param name="sEntry">name of the entry.</param>
				/// <returns>the index of the entry.</returns>
				public int GetEntryIndex(string sSection, string sEntry)			// Returns -1 if not found
				{
						return GetEntryIndex(GetSectionIndex(sSection), sEntry);
				}

				/// <summary>
				/// Gets a certain section name.
				/// </summary>
				/// <param name="ixSection">the index of the section.</param>
				/// <returns>the name of the section.</returns>
				public string GetSectionName(int ixSection)						// Returns "" if bad index
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count) return m_listSections[ixSection].sSection;

						return string.Empty;
				}

				/// <summary>
				/// Gets the name of an entry.
				/// </summary>
				/// <param name="ixSection">index of the section.</param>
				/// <param name="ixEntry">index of the entry.</param>
				/// <returns>the name of the entry.</returns>
				public string GetEntryName(int ixSection, int ixEntry)			// Returns "" if bad indexes
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count)
						{
								List<ENTRYVALUE> listEntries = m_listSections[ixSection].listEntries;
								if (ixEntry < listEntries.Count) return listEntries[ixEntry].sEntry;
						}
						return string.Empty;
				}

				/// <summary>
				/// Gets the value of an entry in a certain section, does not requiere
				/// index of the section and the entry, just name of those.
				/// </summary>
				/// <param name="sSection">Section to which entry belong.</param>
				/// <param name="sEntry">Entry to get the value of.</param>
				/// <returns>Value of the entry, if not succesfull returns empty string.</returns>
				public string GetEntryValue(string sSection, string sEntry)
				{
				return GetEntryValue(sSection, sEntry, "");
				}

				/// <summary>
				/// Gets the value of an entry in a section with that section index, does
				/// not requiere the index of the section and the entry, just its name.
				/// </summary>
				/// <param name="ixSection">Section to which entry belong.</param>
				/// <param name="sEntry">Entry to get the value of.</param>
				/// <returns>Value of the entry, if not succesfull returns empty string.</returns>
				public string GetEntryValue(int ixSection, string sEntry)
				{
						return GetEntryValue(ixSection, sEntry, "");
				}

				/// <summary>
				/// Gets the value of a entry inside a section using indexes
				/// </summary>
				/// <param name="sSection">String with the name of the section.</param>
				/// <param name="sEntry">String with the name of the entry.</param>
				/// <param name="sDefault">String with default value to return.</param>
				/// <returns>String value of the entry.</returns>
				public string GetEntryValue(string sSection, string sEntry, string sDefault)
				{
						int ixSection = GetSectionIndex(sSection);
						if (ixSection >= 0)
						{
								int ixEntry = GetEntryIndex(ixSection, sEntry);
								if (ixEntry >= 0) return GetEntryValue(ixSection, ixEntry);
						}
						return sDefault;
				}

				public string GetEntryValue(int ixSection, string sEntry, string sDefault)	// Returns sDefault if not found
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count)
						{
								int ixEntry = GetEntryIndex(ixSection, sEntry);
								if (ixEntry >= 0) return GetEntryValue(ixSection, ixEntry);
						}
						return sDefault;
				}

				public string GetEntryValue(int ixSection, int ixEntry)						// Returns "" if bad indexes
				{
						return GetEntryValue(ixSection, ixEntry, "");
				}

				public string GetEntryValue(int ixSection, int ixEntry, string sDefault)		// Returns sDefault if bad indexes
				{
						if (m_listSections != null && ixSection >= 0 && ixSection < m_listSections.Count)
						{
								List<ENTRYVALUE> listEntries = m_listSections[ixSection].listEntries;
								if (ixEntry < listEntries.Count) return listEntries[ixEntry].sValue;
						}
						return sDefault;
				}

				
				/// <summary>
				/// Convertion of the file to xml content so the data can be used by
				/// xml parser.
				/// </summary>
				/// <returns>A xml structure containing the same data as the iniFile object.</returns>
				public XmlDocument IniFile2XML()
				{
						XmlDocument doc = new XmlDocument();
						
						//root node
						XmlElement root = doc.CreateElement("ini");
						doc.AppendChild(root);

						int nSections =	GetNumSections();								// Print each Section
						for (int ixSection=0; ixSection<nSections; ixSection++)
						{
								XmlElement	section		 = doc.CreateElement("section");
								XmlElement	name		 = doc.CreateElement("name");
								XmlCDataSection nameText = doc.CreateCDataSection(GetSectionName(ixSection));
								name.AppendChild(nameText);
								section.AppendChild(name);
								root.AppendChild(section);

								int nEntries = GetNumEntries(ixSection);
								for (int ixEntry=0; ixEntry<nEntries; ixEntry++)
								{
										name								= doc.CreateElement("entry");
										XmlAttribute nameAtt= doc.CreateAttribute("name");
										nameAtt.Value				= GetEntryName(ixSection, ixEntry);
										name.Attributes.Append(nameAtt);

										nameText						= doc.CreateCDataSection(GetEntryValue(ixSection, ixEntry));
										name.AppendChild(nameText);
										section.AppendChild(name);
								}
						}

						return doc;
				}

				//Members
				protected StringBuilder				m_sbFileComment		 = new StringBuilder();
				protected StringBuilder				m_sbTemp					 = new StringBuilder();
				protected List<SECTION>				m_listSections		 = new List<SECTION>();
				protected string							m_sPath;
				protected string							m_sLine;
				protected int									m_nLine;
				private bool									m_bLinePending;

		}
		#endregion
}
