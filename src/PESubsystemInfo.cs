/*
 * Reads the Subsystem field from the header of a PE (portable executable) file and translates it
 * into the texts of the project resources. The one instance, made through GenericSingletonBase,
 * gives the name, location and subsystem of the default domain's entry assembly. A lookup that
 * fails prints the matching MSG_GETSUBSYST_* message and returns an ID that no PESubsystemID
 * member has, so the reports print the bare number and go on.
 */
#region Using directives.

using System;
using System.IO;
using System.Reflection;

#endregion

namespace VSHostingProcess_Demo
{
   internal class PESubsystemInfo : GenericSingletonBase<PESubsystemInfo>
   {
      #region Public enumerations.

      /// <summary>
      /// The subsystems that the resources describe, with the values of the PE header's field.
      /// </summary>
      public enum PESubsystemID : short
      {
         IMAGE_SUBSYSTEM_UNKNOWN        = 0,
         IMAGE_SUBSYSTEM_NATIVE         = 1,
         IMAGE_SUBSYSTEM_WINDOWS_GUI    = 2,
         IMAGE_SUBSYSTEM_WINDOWS_CUI    = 3,
         IMAGE_SUBSYSTEM_OS2_CUI        = 5,
         IMAGE_SUBSYSTEM_POSIX_CUI      = 7,
         IMAGE_SUBSYSTEM_NATIVE_WINDOWS = 8,
         IMAGE_SUBSYSTEM_WINDOWS_CE_GUI = 9
      }  // enum PESubsystemID

      public enum SubsystemDescription
      {
         Short,
         Long
      }  // enum SubsystemDescription

      #endregion  // Public enumerations.

      #region Private fields.

      /// <summary>
      /// Returned by GetPESubsystemID when the lookup fails; no PESubsystemID member has it.
      /// </summary>
      private const short INVALID_SUBSYSTEM_ID = -1;

      private const string RESOURCE_NAME_PREFIX = "MSG_";
      private const string RESOURCE_NAME_LONG_SUFFIX = "_LONG";

      private const int    DOS_HEADER_SIZE         = 64;
      private const ushort DOS_MAGIC               = 0x5A4D;     // "MZ"
      private const int    NEW_HEADER_OFFSET_POS   = 0x3C;
      private const uint   NT_SIGNATURE            = 0x00004550; // "PE\0\0"

      /// <summary>
      /// The optional header follows the signature (4 bytes) and the file header (20 bytes); its
      /// Subsystem word lies at the same offset in PE32 and PE32+ images.
      /// </summary>
      private const int    OPTIONAL_HEADER_POS     = 24;
      private const int    SUBSYSTEM_POS           = OPTIONAL_HEADER_POS + 68;
      private const ushort NT_OPTIONAL_HDR32_MAGIC = 0x10B;
      private const ushort NT_OPTIONAL_HDR64_MAGIC = 0x20B;

      #endregion  // Private fields.

      #region Constructors and destructors.

      /// <summary>
      /// Called once, through reflection, by the static constructor of GenericSingletonBase.
      /// </summary>
      private PESubsystemInfo ()
      {
      }  // default (no argument) ctor

      #endregion  // Constructors and destructors.

      #region Public methods.

      #region Properties

      public AssemblyName DefaultDomainEntryAssemblyName
      {
         get
         {
            return Assembly.GetEntryAssembly ().GetName ();
         }
      }  // property DefaultDomainEntryAssemblyName

      public string DomainEntryAssemblyLocation
      {
         get
         {
            return Assembly.GetEntryAssembly ().Location;
         }
      }  // property DomainEntryAssemblyLocation

      public short DefaultAppDomainSubsystemID
      {
         get
         {
            return GetPESubsystemID (DomainEntryAssemblyLocation);
         }
      }  // property DefaultAppDomainSubsystemID

      public PESubsystemID DefaultAppDomainSubsystem
      {
         get
         {
            return (PESubsystemID)DefaultAppDomainSubsystemID;
         }
      }  // property DefaultAppDomainSubsystem

      #endregion  // Properties

      public static PESubsystemInfo GetTheSingleInstance ()
      {
         return TheOnlyInstance;
      }  // GetTheSingleInstance

      public static short GetPESubsystemID (string pstrFileName)
      {
         if (pstrFileName == null)
            return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_NULL_FILENAME_POINTER, pstrFileName);

         if (pstrFileName.Length == 0)
            return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_FILENAME_POINTER_EMPTY_STRING, pstrFileName);

         if (!File.Exists (pstrFileName))
            return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_FILE_NOT_FOUND, pstrFileName);

         try
         {
            using (BinaryReader rdrImage = new BinaryReader (File.OpenRead (pstrFileName)))
            {
               if (rdrImage.BaseStream.Length < DOS_HEADER_SIZE)
                  return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_FILE_TOO_SMALL, pstrFileName);

               if (rdrImage.ReadUInt16 () != DOS_MAGIC)
                  return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_NO_MAGIC, pstrFileName);

               rdrImage.BaseStream.Position = NEW_HEADER_OFFSET_POS;
               rdrImage.BaseStream.Position = rdrImage.ReadInt32 ();

               // Everything from the signature up to and including the Subsystem word.
               byte[] abytNTHeaders = new byte[SUBSYSTEM_POS + sizeof (short)];

               if (rdrImage.Read (abytNTHeaders, 0, abytNTHeaders.Length) < abytNTHeaders.Length)
                  return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_FILE_READ_SHORT, pstrFileName);

               if (BitConverter.ToUInt32 (abytNTHeaders, 0) != NT_SIGNATURE)
                  return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_NO_NT_SIGNATURE, pstrFileName);

               ushort nMagic = BitConverter.ToUInt16 (abytNTHeaders, OPTIONAL_HEADER_POS);

               if (nMagic != NT_OPTIONAL_HDR32_MAGIC && nMagic != NT_OPTIONAL_HDR64_MAGIC)
                  return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_NO_NT_MAGIC, pstrFileName);

               return BitConverter.ToInt16 (abytNTHeaders, SUBSYSTEM_POS);
            }
         }
         catch (IOException excIO)
         {
            return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_FILE_READ_ERROR, pstrFileName, excIO.Message);
         }
         catch (Exception exc)
         {
            return ReportLookupFailure (Properties.Resources.MSG_GETSUBSYST_GENERAL_EXCEPTION, pstrFileName, exc.Message);
         }
      }  // GetPESubsystemID

      /// <summary>
      /// The text is the resource named after the member, MSG_ followed by the member name, with
      /// _LONG appended for the long description.
      /// </summary>
      public static string GetPESubsystemDescription (PESubsystemID penmPESubsystemID, SubsystemDescription penmDescription)
      {
         if (!Enum.IsDefined (typeof (PESubsystemID), penmPESubsystemID))
            return String.Format (Properties.Resources.MSG_UNSUPPORTED_PE_SUBSYSTEM, (short)penmPESubsystemID);

         return Properties.Resources.ResourceManager.GetString (RESOURCE_NAME_PREFIX + penmPESubsystemID
                                                             +  (penmDescription == SubsystemDescription.Long ? RESOURCE_NAME_LONG_SUFFIX : String.Empty)
                                                             ,  Properties.Resources.Culture);
      }  // GetPESubsystemDescription

      public static string GetPESubsystemDescription (short pnPESubsystemID, SubsystemDescription penmDescription)
      {
         if (!Enum.IsDefined (typeof (PESubsystemID), pnPESubsystemID))
            return String.Format (Properties.Resources.MSG_XLATE_SUBSYST_INVALID_ID, pnPESubsystemID);

         return GetPESubsystemDescription ((PESubsystemID)pnPESubsystemID, penmDescription);
      }  // GetPESubsystemDescription

      #endregion  // Public methods.

      #region Private static methods.

      /// <summary>
      /// Prints the failure's message, filled with the file name and any further detail, and
      /// returns the ID that marks a failed lookup.
      /// </summary>
      private static short ReportLookupFailure (string pstrFormat, params object[] pobjArgs)
      {
         Console.WriteLine (pstrFormat, pobjArgs);

         return INVALID_SUBSYSTEM_ID;
      }  // ReportLookupFailure

      #endregion  // Private static methods.
   }  // class PESubsystemInfo
}  // namespace VSHostingProcess_Demo
