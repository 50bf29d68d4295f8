/*
 * Opens a compiled help file through the Windows Forms Help class to show a topic, a bookmark
 * inside a topic, the contents, the index, a search or a keyword. Each time the file or the
 * language is set and both are valid, the file name is rewritten so that its last two characters
 * are the two-letter language code. When that localized file does not exist, the name falls back
 * to the default "en" form. Every Show method first checks that a file name is present and lazily
 * creates a hidden host form. That form owns the help window unless HelpWindowOnTop is set, in
 * which case the caller's parent control is used.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.HelpManagement
{
  public class HelpManager
  {
    private const string sTOPICEXTENSION = ".htm";
    private const string sBOOKMARKSTART = "#";
    private const string sDEFAULT_LANGUAGE = "en";

    /// <summary>
    /// Holds the name after language rewriting rather than the name last assigned, and HelpFiles
    /// returns this rewritten value.
    /// </summary>
    private string sHelpFile;
    private string sLanguage;
    private Form helpHostForm;
    private bool bHostFormCreated;
    private bool bHelpWindowOnTop;
    private static TraceSwitch HelpTraceSwitch = new TraceSwitch( "HelpTraceSwitch", "Help manager trace switch" );

    public HelpManager()
    {
    } // Ctor

    /// <summary>
    /// No language is set yet, so UpdateHelpFile only logs a warning and the name is kept as given
    /// until Language is assigned.
    /// </summary>
    public HelpManager( string sHelpFile )
    {
      this.sHelpFile = sHelpFile;
      UpdateHelpFile();
    } // Ctor

    public HelpManager( string sHelpFile, string sLanguage )
    {
      this.sHelpFile = sHelpFile;
      this.sLanguage = sLanguage;
      UpdateHelpFile();
    } // Ctor

    public string HelpFiles
    {
      get { 
        return sHelpFile; 
      }

      set 
      { 
        sHelpFile = value;
        UpdateHelpFile();
      }
    } // HelpFiles

    public string Language
    {
      set 
      { 
        sLanguage = value;
        UpdateHelpFile();
      }
    } // Language

    public bool HelpWindowOnTop
    {
      get {
        return bHelpWindowOnTop;
      }
      set {
        bHelpWindowOnTop = value;
      }
    } // HelpWindowOnTop

    public void ShowTopic( string sTopic )
    {
      ShowTopic( null, sTopic );
    } // ShowTopic

    public void ShowTopic( Control parent, string sTopic )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;

      // Topic names get the .htm extension appended; for example, "intro" opens intro.htm.
      Help.ShowHelp( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile, HelpNavigator.Topic, sTopic + sTOPICEXTENSION );
    } // ShowTopic

    public void ShowBookmarkInTopic( string sTopic, string sBookmark )
    {
      ShowBookmarkInTopic( null, sTopic, sBookmark );
    } // ShowBookmarkInTopic

    public void ShowBookmarkInTopic( Control parent, string sTopic, string sBookmark )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;

      // For example, topic "setup" with bookmark "ports" opens setup.htm#ports.
      Help.ShowHelp( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile, HelpNavigator.Topic, sTopic + sTOPICEXTENSION + sBOOKMARKSTART + sBookmark );
    } // ShowBookmarkInTopic

    public void ShowContents()
    {
      ShowContents( null );
    } // ShowContents

    public void ShowContents( Control parent )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;
      
      Help.ShowHelp( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile, HelpNavigator.TableOfContents );
    } // ShowContents

    public void ShowIndex()
    {
      ShowIndex( null );
    } // ShowIndex

    public void ShowIndex( Control parent )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;
      
      Help.ShowHelpIndex( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile );
    } // ShowIndex

    public void ShowFind( string sSearchText )
    {
      ShowFind( null, sSearchText );
    } // ShowFind

    public void ShowFind( Control parent, string sSearchText )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;

      Help.ShowHelp( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile, HelpNavigator.Find, sSearchText );
    } // ShowFind

    public void ShowFind( Control parent )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;
      
      // Delegates to the two-argument overload with empty search text; that overload repeats the
      // file check and the owner choice.
      ShowFind( bHelpWindowOnTop ? parent : helpHostForm, string.Empty );
    } // ShowFind

    public void ShowKeyword( string sKeyword )
    {
      ShowKeyword( null, sKeyword );
    } // ShowKeyword

    public void ShowKeyword( Control parent, string sKeyword )
    {
      if ( IsFileDefined() == false || IsHostHelpFormDefined() == false )
        return;
      
      Help.ShowHelp( bHelpWindowOnTop ? parent : helpHostForm, sHelpFile, sKeyword );
    } // ShowKeyword

    private bool IsFileDefined()
    {
      bool bRetVal = true;

      if ( string.IsNullOrEmpty( sHelpFile ) )
      {
        Trace.WriteLineIf( HelpTraceSwitch.TraceWarning, "Warning: Help file not defined" );
        bRetVal = false;
      }

      return bRetVal;
    } // IsFileDefined

    /// <summary>
    /// Always returns true; the first call creates an invisible Form and forces its handle with
    /// CreateControl, and later calls reuse that form for the life of the manager.
    /// </summary>
    private bool IsHostHelpFormDefined()
    {
      if ( bHostFormCreated )
        return true;

      helpHostForm = new Form();
      helpHostForm.CreateControl();
      bHostFormCreated = true;

      return true;
    } // IsHostHelpFormDefined

    private void UpdateHelpFile()
    {
      // The language must be exactly two characters long; otherwise, or when no file is set, the
      // current name is left unchanged.
      if ( string.IsNullOrEmpty( sLanguage ) || sLanguage.Length != 2 )
      {
        Trace.WriteLineIf( HelpTraceSwitch.TraceWarning, string.Format( "Warning: Help language '{0}' not valid.", sLanguage ) );
        return;
      }

      if ( string.IsNullOrEmpty( sHelpFile ) )
      {
        Trace.WriteLineIf( HelpTraceSwitch.TraceWarning, "Warning: Help file not defined." );
        return;
      }

      // For example, manualen.chm with language "de" becomes manualde.chm; if that file is
      // missing, it is rewritten to manualen.chm without checking that this file exists.
      sHelpFile = SetHelpFileNameFromLanguage( sHelpFile, sLanguage );
    
    // check that file exists
      if ( File.Exists( sHelpFile ) == false )
      {
      // revert to default 
        if ( sLanguage != sDEFAULT_LANGUAGE )
          sHelpFile = SetHelpFileNameDefault( sHelpFile );
      }
    } // UpdateHelpFile

    private string SetHelpFileNameDefault( string sFilePath )
    {
      return SetHelpFileNameFromLanguage( sFilePath, sDEFAULT_LANGUAGE );
    } // SetHelpFileNameDefault

    private string SetHelpFileNameFromLanguage( string sHelpFilePath, string sLanguage )
    {
    // take file file name and add language identifier to its end
    // e.g. xxxxxxde.chm

      string sFileName = Path.GetFileNameWithoutExtension( sHelpFilePath );
      string sFileExt = Path.GetExtension( sHelpFilePath );
      string sDir = Path.GetDirectoryName( sHelpFilePath );

      // Replaces the last two characters of the base name with the language code, so repeated
      // updates keep swapping the same two characters; a base name shorter than two characters
      // makes Substring throw ArgumentOutOfRangeException.
      sFileName = sFileName.Substring( 0, sFileName.Length - 2 ) + sLanguage;

      // Assigns the result to sHelpFile as well as returning it, and rebuilds the path with a
      // backslash separator.
      if ( string.IsNullOrEmpty( sDir ) )
        return sHelpFile = sFileName + sFileExt;
      else
        return sHelpFile = sDir + "\\" + sFileName + sFileExt;
    } // SetHelpFileNameFromLanguage

  } // HelpManager
}
