/*
 * Holds fixed build-stamp constants and reads Major, Minor and the full version string from the
 * executing assembly's version each time they are accessed.
 */
using System;
using System.Windows;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace
{
    public class Version
    {
        //System versions
        public const int REVISION = 650;
        public const string REVISIONSTR = "650";
        public const string AUTOVERSION = "1.06.50";
        public const string SVNVERSION = "r650-dev";
        public const string DATE = "28.7.2016";
        public const string DAYNUMBER = "16210";
        public const string YEAR = "2016";
        public const int MODIFIED = 0;

        /// <summary>
        /// These values come from assembly metadata, not from the constants above, so the two can
        /// differ.
        /// </summary>
        public static int Major => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
        public static int Minor => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
        public static string VersionString => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
