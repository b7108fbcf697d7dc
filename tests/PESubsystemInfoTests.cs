/*
 * Checks PESubsystemInfo: the subsystem read from a header made here (the program's own .exe is
 * read in ProgramTests), each failure reported by its own message with the failed-lookup ID, the
 * descriptions by member and by number.
 */
#region Using directives.

using System;
using System.IO;
using Xunit;

#endregion

namespace VSHostingProcess_Demo
{
   /// <summary>
   /// Each test runs the static lookup or description methods directly, on temporary files or on
   /// IDs given inline, so no instance of PESubsystemInfo is needed.
   /// </summary>
   public class PESubsystemInfoTests
   {
      #region Private fields.

      /// <summary>
      /// The ID that GetPESubsystemID returns after it prints a failure message, the same -1 as the
      /// class's private INVALID_SUBSYSTEM_ID.
      /// </summary>
      private const short FAILED_LOOKUP_ID = -1;

      /// <summary>
      /// Offsets in the smallest header that the lookup accepts: an MS-DOS header pointing at
      /// offset 64, where the signature, the file header and the optional header follow.
      /// </summary>
      private const int NEW_HEADER_OFFSET_POS = 0x3C;
      private const int SIGNATURE_POS = 64;
      /// <summary>
      /// Worked: 64 + 4 (signature) + 20 (file header) = 88, where the optional header and its
      /// magic word start.
      /// </summary>
      private const int MAGIC_POS = SIGNATURE_POS + 24;
      /// <summary>
      /// 88 + 68 = 156 is a file offset, while the class's own SUBSYSTEM_POS (92) counts from the
      /// signature; 64 + 92 = 156 agrees, and the two-byte word makes the whole header 158 bytes,
      /// exactly what the lookup reads.
      /// </summary>
      private const int SUBSYSTEM_POS = MAGIC_POS + 68;

      #endregion  // Private fields.

      #region Public methods.

      [Theory]
      [InlineData (null,       "MSG_GETSUBSYST_NULL_FILENAME_POINTER")]
      [InlineData ("",         "MSG_GETSUBSYST_FILENAME_POINTER_EMPTY_STRING")]
      [InlineData ("missing",  "MSG_GETSUBSYST_FILE_NOT_FOUND")]
      public void LookupReportsBadFileName (string pstrFileName, string pstrMessageName)
      {
         // InlineData only takes constants, so the marker is swapped here for a random GUID name
         // in the temporary folder, a path that does not exist.
         if (pstrFileName == "missing")
            pstrFileName = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());

         AssertLookupFails (pstrFileName, pstrMessageName);
      }  // LookupReportsBadFileName

      /// <summary>
      /// Each case takes a valid header, cuts it to a length and writes one 32-bit value into it.
      /// </summary>
      [Theory]
      [InlineData (10,                NEW_HEADER_OFFSET_POS, SIGNATURE_POS, "MSG_GETSUBSYST_FILE_TOO_SMALL")]
      [InlineData (SUBSYSTEM_POS + 2, 0,                     0,             "MSG_GETSUBSYST_NO_MAGIC")]
      [InlineData (SUBSYSTEM_POS + 2, NEW_HEADER_OFFSET_POS, -1,            "MSG_GETSUBSYST_GENERAL_EXCEPTION")]
      [InlineData (SUBSYSTEM_POS,     NEW_HEADER_OFFSET_POS, SIGNATURE_POS, "MSG_GETSUBSYST_FILE_READ_SHORT")]
      [InlineData (SUBSYSTEM_POS + 2, SIGNATURE_POS,         0,             "MSG_GETSUBSYST_NO_NT_SIGNATURE")]
      [InlineData (SUBSYSTEM_POS + 2, MAGIC_POS,             0x107,         "MSG_GETSUBSYST_NO_NT_MAGIC")]
      public void LookupReportsBadHeader (int pnLength, int pnPatchPos, int pnPatchValue, string pstrMessageName)
      {
         // GetTempFileName creates an empty file, so the finally block deletes it whether the test
         // passes or fails.
         string strFileName = Path.GetTempFileName ();
         try
         {
            File.WriteAllBytes (strFileName, MakeHeader (pnLength, pnPatchPos, pnPatchValue));

            AssertLookupFails (strFileName, pstrMessageName);
         }
         finally
         {
            File.Delete (strFileName);
         }
      }  // LookupReportsBadHeader

      /// <summary>
      /// A PE32+ magic must give the same Subsystem word, since the lookup reads it at one offset
      /// for both magics.
      /// </summary>
      [Fact]
      public void LookupReadsSubsystemOfPE32PlusHeader ()
      {
         string strFileName = Path.GetTempFileName ();
         try
         {
            // The patch writes 0x20B as four bytes at 88, and the bytes it zeroes at 90 and 91
            // were zero already.
            byte[] abytHeader = MakeHeader (SUBSYSTEM_POS + 2, MAGIC_POS, 0x20B);
            BitConverter.GetBytes ((short)PESubsystemInfo.PESubsystemID.IMAGE_SUBSYSTEM_WINDOWS_GUI).CopyTo (abytHeader, SUBSYSTEM_POS);
            File.WriteAllBytes (strFileName, abytHeader);

            Assert.Equal ((short)PESubsystemInfo.PESubsystemID.IMAGE_SUBSYSTEM_WINDOWS_GUI, PESubsystemInfo.GetPESubsystemID (strFileName));
         }
         finally
         {
            File.Delete (strFileName);
         }
      }  // LookupReadsSubsystemOfPE32PlusHeader

      /// <summary>
      /// The long text is asked for by number; 2 passes the short overload's check and is cast to
      /// the member, so the name becomes MSG_IMAGE_SUBSYSTEM_WINDOWS_GUI_LONG.
      /// </summary>
      [Fact]
      public void DescriptionsComeFromTheSubsystemResources ()
      {
         Assert.Equal (Properties.Resources.MSG_IMAGE_SUBSYSTEM_POSIX_CUI
                    ,  PESubsystemInfo.GetPESubsystemDescription (PESubsystemInfo.PESubsystemID.IMAGE_SUBSYSTEM_POSIX_CUI, PESubsystemInfo.SubsystemDescription.Short));
         Assert.Equal (Properties.Resources.MSG_IMAGE_SUBSYSTEM_WINDOWS_GUI_LONG
                    ,  PESubsystemInfo.GetPESubsystemDescription ((short)2, PESubsystemInfo.SubsystemDescription.Long));
      }  // DescriptionsComeFromTheSubsystemResources

      /// <summary>
      /// Each overload has its own message: 4 is caught by the short overload, while 10 is cast
      /// straight to the enum and reaches the enum overload's check.
      /// </summary>
      [Fact]
      public void DescriptionOfIDWithNoMemberIsAMessage ()
      {
         Assert.Equal (String.Format (Properties.Resources.MSG_XLATE_SUBSYST_INVALID_ID, 4)
                    ,  PESubsystemInfo.GetPESubsystemDescription ((short)4, PESubsystemInfo.SubsystemDescription.Long));
         Assert.Equal (String.Format (Properties.Resources.MSG_UNSUPPORTED_PE_SUBSYSTEM, 10)
                    ,  PESubsystemInfo.GetPESubsystemDescription ((PESubsystemInfo.PESubsystemID)10, PESubsystemInfo.SubsystemDescription.Short));
      }  // DescriptionOfIDWithNoMemberIsAMessage

      #endregion  // Public methods.

      #region Private static methods.

      /// <summary>
      /// Builds the smallest accepted PE32 header, applies one four-byte patch, then cuts or pads
      /// it to pnLength, so a case can break the header in one place.
      /// </summary>
      private static byte[] MakeHeader (int pnLength, int pnPatchPos, int pnPatchValue)
      {
         byte[] abytHeader = new byte[SUBSYSTEM_POS + 2];

         abytHeader[0] = (byte)'M';
         abytHeader[1] = (byte)'Z';
         // The new-header offset at 0x3C is 64, so the signature follows right after the MS-DOS
         // header.
         BitConverter.GetBytes (SIGNATURE_POS).CopyTo (abytHeader, NEW_HEADER_OFFSET_POS);
         // "PE" and the two zero bytes left by the array make up the four-byte signature.
         abytHeader[SIGNATURE_POS] = (byte)'P';
         abytHeader[SIGNATURE_POS + 1] = (byte)'E';
         BitConverter.GetBytes ((short)0x10B).CopyTo (abytHeader, MAGIC_POS);
         // Written after the defaults so that it overrides them; an int is four bytes, so
         // pnPatchPos + 4 must stay within the 158 bytes.
         BitConverter.GetBytes (pnPatchValue).CopyTo (abytHeader, pnPatchPos);

         // Resizing after patching lets the short cases cut a header that is otherwise valid, such
         // as 156 bytes, which leaves the lookup two bytes short.
         Array.Resize (ref abytHeader, pnLength);
         return abytHeader;
      }  // MakeHeader

      /// <summary>
      /// The lookup must print the named message, filled with the file name, and return the
      /// failed-lookup ID.
      /// </summary>
      private static void AssertLookupFails (string pstrFileName, string pstrMessageName)
      {
         TextWriter twrConsole = Console.Out;
         StringWriter swrCaptured = new StringWriter ();
         short nID;

         // The message goes to Console.Out, so it is caught here; the finally block restores the
         // console even if the lookup throws.
         Console.SetOut (swrCaptured);
         try
         {
            nID = PESubsystemInfo.GetPESubsystemID (pstrFileName);
         }
         finally
         {
            Console.SetOut (twrConsole);
         }

         Assert.Equal (FAILED_LOOKUP_ID, nID);
         // The detail is left empty and the output is only checked to start with the text, so a
         // message that ends with the exception detail still matches.
         Assert.StartsWith (String.Format (Properties.Resources.ResourceManager.GetString (pstrMessageName), pstrFileName, String.Empty)
                         ,  swrCaptured.ToString ());
      }  // AssertLookupFails

      #endregion  // Private static methods.
   }  // class PESubsystemInfoTests
}  // namespace VSHostingProcess_Demo
