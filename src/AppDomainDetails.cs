/*
 * Writes two console reports: one on the application domain running the code, and one on the
 * operating-system process hosting it. Every line comes from a format string in the project
 * resources, filled with values read from AppDomain, Process and PESubsystemInfo. The domain
 * report prints a fixed message instead of failing whenever an optional object is null, such as
 * the activation context, application identity, domain manager or setup information. Program calls
 * the domain report first, then the process report with its recorded start time.
 */
#region Using directives.

using System;
using System.Diagnostics;
using System.Security.Policy;

#endregion

namespace VSHostingProcess_Demo
{
   internal class AppDomainDetails
   {
      #region Constructors and destructors.

      #endregion  // Constructors and destructors.

      #region Public methods.

      public static void DisplayDefaultAppDomainProperties ()
      {
         AppDomain theDefaultAppDomain = AppDomain.CurrentDomain;

         Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_PROPS_HEADER, Environment.NewLine);

         // Each optional object is checked before its members are read, because reading a member
         // of a null object would throw; the else branch prints a resource message instead.
         if (theDefaultAppDomain.ActivationContext != null)
         {
            Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_IDENTITY_FULLNAME, theDefaultAppDomain.ActivationContext.Identity.FullName);
            Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_IDENTITY_CODEBASE, theDefaultAppDomain.ActivationContext.Identity.CodeBase);
         }
         else
            Console.WriteLine (Properties.Resources.MSG_NULL_ACTIVATION_CONTEXT);

         if (theDefaultAppDomain.ApplicationIdentity != null)
         {
            Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_IDENTITY_FULLNAME, theDefaultAppDomain.ApplicationIdentity.FullName);
            Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_IDENTITY_CODEBASE, theDefaultAppDomain.ApplicationIdentity.CodeBase);
         }
         else
            Console.WriteLine (Properties.Resources.MSG_DFLT_APP_IDENTITY_NULL);

         Console.WriteLine (Properties.Resources.MSG_BASE_DIRECTORY_NAME, theDefaultAppDomain.BaseDirectory);

         // When a domain manager exists, the entry assembly is read through it. Otherwise only the
         // no-manager message appears, and the entry assembly is shown further down through
         // PESubsystemInfo.
         if (theDefaultAppDomain.DomainManager != null)
         {
            Console.WriteLine (Properties.Resources.MSG_ENTRY_ASM_FULLNAME, theDefaultAppDomain.DomainManager.EntryAssembly.FullName);
            Console.WriteLine (Properties.Resources.MSG_ENTRY_ASM_LOCATION, theDefaultAppDomain.DomainManager.EntryAssembly.Location);
         }
         else
            Console.WriteLine (Properties.Resources.MSG_NO_DOMAIN_MANAGER);

         Console.WriteLine (Properties.Resources.MSG_DOMAIN_MGR_FRIENDLY_NAME, theDefaultAppDomain.FriendlyName);
         Console.WriteLine (Properties.Resources.MSG_DOMAIN_MGR_ID, theDefaultAppDomain.Id);

         if (theDefaultAppDomain.SetupInformation != null)
         {
            Console.WriteLine (Properties.Resources.MSG_DOMAIN_MGR_APP_NAME, theDefaultAppDomain.SetupInformation.ApplicationName);
            Console.WriteLine (Properties.Resources.MSG_DOMAIN_MGR_APP_BASE, theDefaultAppDomain.SetupInformation.ApplicationBase);
         }
         else
            Console.WriteLine (Properties.Resources.MSG_DFLT_SETUP_INFO_NULL);

         // Obtained through the same accessor that Program uses; the entry assembly name, its
         // location and the subsystem shown below are all read from it.
         PESubsystemInfo thePESubsystemInfo = PESubsystemInfo.GetTheSingleInstance ();

         Console.WriteLine (Properties.Resources.MSG_APP_DOMAIN_ENTRY_ASM_NAME
                       ,     thePESubsystemInfo.DefaultDomainEntryAssemblyName, Environment.NewLine);

         Console.WriteLine (Properties.Resources.MSG_APP_DOMAIN_ENTRY_ASM_LOCATION
                       ,     thePESubsystemInfo.DomainEntryAssemblyLocation);

         // The subsystem is printed three ways: its numeric ID, its enum value and the long text
         // from GetPESubsystemDescription, followed by a trailing newline.
         Console.WriteLine (Properties.Resources.MSG_APP_DOMAIN_SUBSYSTEM, thePESubsystemInfo.DefaultAppDomainSubsystemID
                       ,                                                   thePESubsystemInfo.DefaultAppDomainSubsystem
                       ,                                                   PESubsystemInfo.GetPESubsystemDescription (thePESubsystemInfo.DefaultAppDomainSubsystem, PESubsystemInfo.SubsystemDescription.Long)
                       ,                                                   Environment.NewLine);

         Console.WriteLine (Properties.Resources.MSG_DFLT_DOMAIN_PROPS_FOOTER, Environment.NewLine);
      }  // void DisplayDefaultAppDomainProperties

      public static void DisplayProcessProperties (DateTime dtmStartedUtc)
      {                 
         // Snapshot of the current process. MainModule.FileName is the path of the executable
         // image the process started from, and that path, not the entry assembly location from the
         // domain report, is what the subsystem lookup reads.
         Process currentProcess = Process.GetCurrentProcess ();

         Console.WriteLine (Properties.Resources.MSG_PROCESS_PROPERTIES_HEADER, Environment.NewLine);

         Console.WriteLine (Properties.Resources.MSG_PROCESS_ENTRY_ASM_NAME
                       ,     currentProcess.MainModule.FileName);

         // The short ID is cast to PESubsystemInfo.PESubsystemID to print its member name; an ID
         // with no matching member prints as the bare number.
         short nPESubsystemID = PESubsystemInfo.GetPESubsystemID (currentProcess.MainModule.FileName);
         Console.WriteLine (Properties.Resources.MSG_PROCESS_ENTRY_ASM_SUBSYSTEM
                       ,     nPESubsystemID, (PESubsystemInfo.PESubsystemID)nPESubsystemID
                       ,     PESubsystemInfo.GetPESubsystemDescription (nPESubsystemID, PESubsystemInfo.SubsystemDescription.Long)
                       ,     Environment.NewLine);

         // The same Id is passed as two arguments, filling two placeholders of the resource
         // string.
         Console.WriteLine (Properties.Resources.MSG_PROCESS_ID, currentProcess.Id, currentProcess.Id
                       ,     Environment.NewLine);

         // StartTime is in local time; ToUniversalTime supplies the UTC half, so this line shows a
         // local/UTC pair like the other time lines.
         Console.WriteLine (Properties.Resources.MSG_PROCESS_STARTUP_TIME
                       ,     currentProcess.StartTime, currentProcess.StartTime.ToUniversalTime ());

         // Prints the time Program captured at start-up, not a fresh clock reading, as local time
         // followed by UTC.
         Console.WriteLine (Properties.Resources.MSG_CURRENT_MACHINE_TIME
                       ,     dtmStartedUtc.ToLocalTime (), dtmStartedUtc);

         Console.WriteLine (Properties.Resources.MSG_PROCESS_PROPERTIES_FOOTER, Environment.NewLine);
      }  // void DisplayProcessProperties

      #endregion  // Public methods.

      #region Private static methods.

      #endregion  // Private static methods.
   }  // class AppDomainDetails
}  // namespace VSHostingProcess_Demo
