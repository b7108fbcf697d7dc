/*
 * Starts the built program under Mono as the README does, with the trace log on standard error,
 * presses Enter after a pause and checks what it printed: the start-up banner, the domain report,
 * the process report, the prompt, the shutdown banner and the two trace lines. The program runs
 * once; each test reads its own part of the output.
 */
#region Using directives.

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

#endregion

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace VSHostingProcess_Demo
{
   /// <summary>
   /// The program runs once, the first time any test reads s_objRun, and every test then checks its
   /// own part of the saved output.
   /// </summary>
   public class ProgramTests
   {
      #region Private fields.

      /// <summary>
      /// StartProgram waits this long after the prompt before pressing Enter, and the shutdown
      /// banner's elapsed time must be at least this long.
      /// </summary>
      private const int WAIT_BEFORE_ENTER_MS = 1000;

      /// <summary>
      /// The program under test is the assembly that holds Program, run from the file it was loaded
      /// from.
      /// </summary>
      private static readonly string s_strExePath = typeof (Program).Assembly.Location;
      private static readonly string s_strNewLinePattern = Regex.Escape (Environment.NewLine);

      /// <summary>
      /// Lazy's default thread-safe mode makes the run happen only once, even if two tests reach it
      /// together.
      /// </summary>
      private static readonly Lazy<ProgramRun> s_objRun = new Lazy<ProgramRun> (StartProgram);

      #endregion  // Private fields.

      #region Private types.

      private class ProgramRun
      {
         /// <summary>
         /// The ID of the started mono process, which the process report must show.
         /// </summary>
         public int nProcessID;
         public string strStdOut;
         public string strStdErr;
      }  // class ProgramRun

      #endregion  // Private types.

      #region Public methods.

      [Fact]
      public void StartShowsBannersPromptAndTraceLinesAndWaitsForEnter ()
      {
         AssemblyName asnProgram = AssemblyName.GetAssemblyName (s_strExePath);
         // The version's build and revision match anything, and "{0}" is passed through as a new
         // placeholder, so the pattern can later be filled with a newline pattern for standard
         // output or " - " for the trace line.
         string strStartup = ResourcePattern (Properties.Resources.MSG_LOGO_STARTUP_BANNER, asnProgram.Name
                                   ,      asnProgram.Version.Major, asnProgram.Version.Minor, ".+", ".+", "{0}");
         string strShutdown = ResourcePattern (Properties.Resources.MSG_LOGO_SHUTDOWN_BANNER, asnProgram.Name, @"(?<elapsed>[\d:.]+)", "{0}");

         // The output must begin with the start-up banner and end with the prompt, a newline and
         // the shutdown banner; [\s\S]+ spans the report lines in between, which "." alone would
         // not cross.
         Match mtcOut = Regex.Match (s_objRun.Value.strStdOut, @"\A" + String.Format (strStartup, s_strNewLinePattern) + @"[\s\S]+"
                                   +      ResourcePattern (Properties.Resources.MSG_AWAIT_CARBON_UNIT, s_strNewLinePattern)
                                   +      s_strNewLinePattern + String.Format (strShutdown, s_strNewLinePattern));
         Assert.True (mtcOut.Success, s_objRun.Value.strStdOut);
         // Enter is sent only after the one-second wait, so an elapsed time below that would mean
         // the program did not wait for it.
         Assert.True (TimeSpan.Parse (mtcOut.Groups["elapsed"].Value) >= TimeSpan.FromMilliseconds (WAIT_BEFORE_ENTER_MS));

         string strTracePrefix = @".+ \(LOC\) .+ \(UTC\): ";
         // Standard error must hold exactly the two trace lines, each with a local and a UTC stamp
         // and the banner's newlines shown as " - ".
         Assert.Matches (@"\A" + strTracePrefix + String.Format (strStartup, " - ") + s_strNewLinePattern
                       + strTracePrefix + String.Format (strShutdown, " - ") + s_strNewLinePattern + @"\z"
                       , s_objRun.Value.strStdErr);
      }  // StartShowsBannersPromptAndTraceLinesAndWaitsForEnter

      [Fact]
      public void DomainReportShowsEntryAssemblyAndItsSubsystem ()
      {
         string strReport = Section (Properties.Resources.MSG_DFLT_DOMAIN_PROPS_HEADER, Properties.Resources.MSG_DFLT_DOMAIN_PROPS_FOOTER);

         Assert.Contains (Properties.Resources.MSG_NULL_ACTIVATION_CONTEXT, strReport);
         Assert.Contains (Properties.Resources.MSG_DFLT_APP_IDENTITY_NULL, strReport);
         Assert.Contains (Properties.Resources.MSG_NO_DOMAIN_MANAGER, strReport);
         Assert.Contains (String.Format (Properties.Resources.MSG_BASE_DIRECTORY_NAME, Path.GetDirectoryName (s_strExePath) + Path.DirectorySeparatorChar), strReport);
         Assert.Contains (String.Format (Properties.Resources.MSG_APP_DOMAIN_ENTRY_ASM_NAME, AssemblyName.GetAssemblyName (s_strExePath), Environment.NewLine)
                       +  Environment.NewLine
                       +  String.Format (Properties.Resources.MSG_APP_DOMAIN_ENTRY_ASM_LOCATION, s_strExePath), strReport);
         // The program's own image must read as subsystem 3, shown as the number, the member name
         // and its long text.
         Assert.Contains (String.Format (Properties.Resources.MSG_APP_DOMAIN_SUBSYSTEM, 3, PESubsystemInfo.PESubsystemID.IMAGE_SUBSYSTEM_WINDOWS_CUI
                       ,                 Properties.Resources.MSG_IMAGE_SUBSYSTEM_WINDOWS_CUI_LONG, Environment.NewLine), strReport);
      }  // DomainReportShowsEntryAssemblyAndItsSubsystem

      /// <summary>
      /// Under Mono the process's main module is the mono runtime, not the program, and the test
      /// expects the lookup to find no "MZ" at its start.
      /// </summary>
      [Fact]
      public void ProcessReportShowsLookupMessageForMonoAndGoesOn ()
      {
         string strReport = Section (Properties.Resources.MSG_PROCESS_PROPERTIES_HEADER, Properties.Resources.MSG_PROCESS_PROPERTIES_FOOTER);
         string strMainModule = Regex.Match (strReport, ResourcePattern (Properties.Resources.MSG_PROCESS_ENTRY_ASM_NAME, "(.+)")).Groups[1].Value;

         Assert.Contains (String.Format (Properties.Resources.MSG_GETSUBSYST_NO_MAGIC, strMainModule), strReport);
         // After the failed lookup, the report still prints -1 twice and the message for an ID
         // that has no member, and then goes on.
         Assert.Contains (String.Format (Properties.Resources.MSG_PROCESS_ENTRY_ASM_SUBSYSTEM, -1, -1
                       ,                 String.Format (Properties.Resources.MSG_XLATE_SUBSYST_INVALID_ID, -1), Environment.NewLine), strReport);
         Assert.Contains (String.Format (Properties.Resources.MSG_PROCESS_ID, s_objRun.Value.nProcessID, s_objRun.Value.nProcessID, Environment.NewLine), strReport);
      }  // ProcessReportShowsLookupMessageForMonoAndGoesOn

      #endregion  // Public methods.

      #region Private static methods.

      private static ProgramRun StartProgram ()
      {
         ProcessStartInfo psiMono = new ProcessStartInfo ("mono", "\"" + s_strExePath + "\"");
         psiMono.UseShellExecute = false;
         psiMono.RedirectStandardInput = true;
         psiMono.RedirectStandardOutput = true;
         psiMono.RedirectStandardError = true;
         psiMono.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Error";

         using (Process prcProgram = Process.Start (psiMono))
         {
            // Standard error is read in the background, so a full error pipe cannot stall the
            // program while standard output is read line by line.
            Task<string> tskStdErr = prcProgram.StandardError.ReadToEndAsync ();
            // The prompt's placeholder is filled with an empty string, so the text is what a
            // prompt line read without its line break ends with.
            string strPrompt = String.Format (Properties.Resources.MSG_AWAIT_CARBON_UNIT, String.Empty);
            string strStdOut = String.Empty;
            string strLine;

            // Enter is pressed a while after the prompt shows, so the elapsed time must cover that
            // wait.
            while ((strLine = prcProgram.StandardOutput.ReadLine ()) != null)
            {
               strStdOut += strLine + Environment.NewLine;
               // Reading stops at the prompt so that Enter is pressed only once the program is
               // waiting for it.
               if (strLine.EndsWith (strPrompt))
                  break;
            }

            Thread.Sleep (WAIT_BEFORE_ENTER_MS);
            prcProgram.StandardInput.WriteLine ();
            // The rest of standard output, up to the shutdown banner, arrives after Enter; the
            // error task's Result is read only after the process has exited.
            strStdOut += prcProgram.StandardOutput.ReadToEnd ();
            prcProgram.WaitForExit ();

            return new ProgramRun { nProcessID = prcProgram.Id, strStdOut = strStdOut, strStdErr = tskStdErr.Result };
         }
      }  // StartProgram

      /// <summary>
      /// A regular expression for a resource's text, its placeholders filled with the given
      /// patterns; the rest of the text matches as it stands.
      /// </summary>
      private static string ResourcePattern (string pstrResource, params object[] pobjPatterns)
      {
         // Regex.Escape escapes "{" but not "}", so turning "\{" back into "{" restores the
         // placeholders; worked: "Name: {0}." becomes "Name:\ \{0}\.", then "Name:\ {0}\.", and
         // String.Format fills in the pattern.
         return String.Format (Regex.Escape (pstrResource).Replace (@"\{", "{"), pobjPatterns);
      }  // ResourcePattern

      /// <summary>
      /// The output from the header's text up to the footer's, which must follow it.
      /// </summary>
      private static string Section (string pstrHeader, string pstrFooter)
      {
         string strOut = s_objRun.Value.strStdOut;
         // The header and footer texts carry a newline placeholder, so they are filled in before
         // the search.
         int nStart = strOut.IndexOf (String.Format (pstrHeader, Environment.NewLine));
         // The footer is searched for from the header on, so a footer printed earlier cannot end
         // the section.
         int nEnd = strOut.IndexOf (String.Format (pstrFooter, Environment.NewLine), nStart);

         Assert.True (nStart >= 0 && nEnd > nStart, strOut);
         // The section takes in the header but stops before the footer.
         return strOut.Substring (nStart, nEnd - nStart);
      }  // Section

      #endregion  // Private static methods.
   }  // class ProgramTests
}  // namespace VSHostingProcess_Demo
