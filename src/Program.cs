/*
 * Runs the demo from start to exit. It records a UTC start time, shows a start-up banner on the
 * console and in the trace log, and prints domain and process details. It then blocks until Enter
 * is pressed and shows a shutdown banner with the elapsed time. The same start time is passed to
 * AppDomainDetails, so every report measures from one instant.
 */
#region Using directives.

using System;

#endregion

namespace VSHostingProcess_Demo
{
   internal class Program
   {
      #region Private fields.

      /// <summary>
      /// Set during type initialization, which finishes before Main runs, so the banner, the
      /// process report and the elapsed time all use this one reading.
      /// </summary>
      private static readonly DateTime s_dtmStartedUtc = DateTime.UtcNow;

      #endregion  // Private fields.

      #region Constructors and destructors.

      #endregion  // Constructors and destructors.

      #region Private methods.

      private static void Main (string[] args)
      {
         PESubsystemInfo objPESubsystemInfo = PESubsystemInfo.GetTheSingleInstance ();

         //! First (start-up) demoboot banner:

         string strMessage = String.Format (Properties.Resources.MSG_LOGO_STARTUP_BANNER
                                   ,      objPESubsystemInfo.DefaultDomainEntryAssemblyName.Name
                                   ,      objPESubsystemInfo.DefaultDomainEntryAssemblyName.Version.Major
                                   ,      objPESubsystemInfo.DefaultDomainEntryAssemblyName.Version.Minor
                                   ,      s_dtmStartedUtc.ToLocalTime (), s_dtmStartedUtc
                                   ,      Environment.NewLine);
         Console.WriteLine (strMessage);
         // The same text goes to the trace log, stamped with a fresh local/UTC pair taken slightly
         // after the start time shown inside the banner.
         TraceLogger.WriteWithBothTimesLabeledLocalFirst (strMessage);

         AppDomainDetails.DisplayDefaultAppDomainProperties ();

         AppDomainDetails.DisplayProcessProperties (s_dtmStartedUtc);

         Console.Beep ();

         Console.WriteLine (Properties.Resources.MSG_AWAIT_CARBON_UNIT, Environment.NewLine);
         // Blocks until the user presses Enter, so the elapsed time in the shutdown banner
         // includes this wait.
         Console.ReadLine ();

         //! Second (shutdown) demoboot banner:

         strMessage = String.Format (Properties.Resources.MSG_LOGO_SHUTDOWN_BANNER
                                   ,      objPESubsystemInfo.DefaultDomainEntryAssemblyName.Name
                                   ,      DateTime.UtcNow - s_dtmStartedUtc
                                   ,      Environment.NewLine);
         Console.WriteLine (strMessage);
         TraceLogger.WriteWithBothTimesLabeledLocalFirst (strMessage);
      }  // void Main

      #endregion  // Private methods.
   }  // class Program
}  // namespace VSHostingProcess_Demo
