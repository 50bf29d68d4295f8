using System.Diagnostics;


namespace ElveRo.PG5.DynamicMediaAllocation
{
  public static class MA_Global
  {
    // limits for timing of event base timer
    public const int iTIMERTIMEBASE_MIN = 10;
    public const int iTIMERTIMEBASE_MAX = 10000;

    public static TraceSwitch MediaAllocSwitch = new TraceSwitch( "MediaAllocSwitch", "Media allocation trace switch" );
  } // MA_Global
}
