/*
 * Checks a project's structure version against the template's, returning an "@"-prefixed message
 * key when they differ or null when they match.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace ElveRo.PG5.DeviceConfigurator.DevDocumentUpdate
{
    public static class UpdateStruct
    {
        public static string UpdateStructVersion(Version VProject, Version VTemplate, DevDocument ddProject)
        {
            XmlElement xeLanverexDoc = ddProject.XmlDoc.DocumentElement;
            // A project newer than the template gives the first key, an older one the second; e.g.
            // 2.1 against 2.0 compares as 1.
            switch (VProject.CompareTo(VTemplate))
            {
                case (1):
                    return ("@File_FailedProjectVerToRecent");
                case (-1):
                    return ("@File_FailedToUpdateProject");
                case (0):
                // Null here means the versions match and there is no failure to report.
                default :                    
                    return (null);
            }
        }
    }
}
