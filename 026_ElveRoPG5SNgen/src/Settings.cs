/*
 * Records whether native images are in place in an ini file in a local directory, stamped with the
 * version of the running executable. The file is loaded on first use by IsImageGenerated or
 * SetImageGenerationStatus. The same IniFile object is then reused for every read and for the
 * write-back.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace ElveRo.PG5.SNgen
{
    public class Settings
    {
        // ### CONSTANTS ###
        private const string sINIFILENAME = "SNgen52.ini";

        // Sections
        private const string sINISECTION_GACIMAGE = "GACImage";

        // Entries
        private const string sINIENTRY_GENARATED = "Generated";
        private const string sINIENTRY_ASSEMBLYVERSION = "AssemblyVersion";
        

        // ### VARIABLES
        private IniFile sngenIniFile;
        /// <summary>
        /// Version of the executing assembly, captured in ReadIni; an entry written by a build with
        /// any other version makes IsImageGenerated report false.
        /// </summary>
        private string sAssemblyVersion;

        // ### METHODS ###
        public bool IsImageGenerated()
        {
            if (this.sngenIniFile == null)
            {
                if (!ReadIni())
                    return false;

                // Both entries must match: Generated must be exactly "1" and AssemblyVersion must
                // equal the running version. A tool with a different version therefore sees no
                // image, and a silent /install runs again.
                return (this.sngenIniFile.GetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_GENARATED) == "1"
                    && this.sngenIniFile.GetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_ASSEMBLYVERSION) == this.sAssemblyVersion);
            }

            return (this.sngenIniFile.GetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_GENARATED) == "1"
                && this.sngenIniFile.GetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_ASSEMBLYVERSION) == this.sAssemblyVersion);
            
        }
        public void SetImageGenerationStatus(bool bGenerated)
        {
            if (this.sngenIniFile == null)
            {
                ReadIni();
            }

            // Both entries are always written together, which stamps the current version, and the
            // whole file is saved right away.
            this.sngenIniFile.SetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_GENARATED, bGenerated ? "1" : "0" );
            this.sngenIniFile.SetEntryValue(sINISECTION_GACIMAGE, sINIENTRY_ASSEMBLYVERSION, this.sAssemblyVersion);

            // Write
            this.sngenIniFile.Write(this.IniFilePath);
        }


        // ### PRIVATE FUNCTIONS ###
        private bool ReadIni()
        {
            // Captured before the file is read, so the version is known even when loading fails.
            this.sAssemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            this.sngenIniFile = new IniFile();

            if (!this.sngenIniFile.Read(this.IniFilePath))
                return false;

            return true;
        }
        
        private string IniFilePath
        {
            get
            {
                return System.IO.Path.Combine(LanverexLib.GetLanverexPG5LocalDirectory(), sINIFILENAME);
            }
            
        }
    }
}
