/*
 * Checks that each of TraceLogger's eight write methods sends one trace line: its stamp (local
 * time, UTC or both, in the method's order, labelled or not), then the message with every newline
 * replaced by " - ".
 */
#region Using directives.

using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

#endregion

namespace VSHostingProcess_Demo
{
   public class TraceLoggerTests
   {
      #region Private fields.

      private const string MESSAGE_PATTERN = ": first - second";

      #endregion  // Private fields.

      #region Public methods.

      /// <summary>
      /// The kinds name the stamp's times in order: L for local time, U for UTC.
      /// </summary>
      [Theory]
      [InlineData ("WriteWithBothTimesLabeledLocalFirst",   @"(.+) \(LOC\) (.+) \(UTC\)", "LU")]
      [InlineData ("WriteWithBothTimesLabeledUTCFirst",     @"(.+) \(UTC\) (.+) \(LOC\)", "UL")]
      [InlineData ("WriteWithBothTimesUnlabeledLocalFirst", @"(.+) \((.+)\)",             "LU")]
      [InlineData ("WriteWithBothTimesUnlabeledUTCFirst",   @"(.+) \((.+)\)",             "UL")]
      [InlineData ("WriteWithLabeledLocalTime",             @"(.+) \(LOC\)",              "L")]
      [InlineData ("WriteWithUnlabeledLocalTime",           @"(.+)",                      "L")]
      [InlineData ("WriteWithLabeledUTCTime",               @"(.+) \(UTC\)",              "U")]
      [InlineData ("WriteWithUnlabeledUTCTime",             @"(.+)",                      "U")]
      public void WriteMethodTracesOneStampedLine (string pstrMethod, string pstrStampPattern, string pstrTimeKinds)
      {
         StringWriter swrTrace = new StringWriter ();
         TextWriterTraceListener lsnTrace = new TextWriterTraceListener (swrTrace);

         Trace.Listeners.Add (lsnTrace);
         try
         {
            typeof (TraceLogger).GetMethod (pstrMethod).Invoke (null, new object[] { "first" + Environment.NewLine + "second" });
         }
         finally
         {
            Trace.Listeners.Remove (lsnTrace);
         }

         Match mtcLine = Regex.Match (swrTrace.ToString (), @"\A" + pstrStampPattern + MESSAGE_PATTERN + Regex.Escape (Environment.NewLine) + @"\z");
         Assert.True (mtcLine.Success, swrTrace.ToString ());

         for (int nTime = 0; nTime < pstrTimeKinds.Length; nTime++)
         {
            DateTime dtmExpected = pstrTimeKinds[nTime] == 'L' ? DateTime.Now : DateTime.UtcNow;
            Assert.InRange (dtmExpected - DateTime.Parse (mtcLine.Groups[nTime + 1].Value), TimeSpan.Zero, TimeSpan.FromSeconds (5));
         }
      }  // WriteMethodTracesOneStampedLine

      #endregion  // Public methods.
   }  // class TraceLoggerTests
}  // namespace VSHostingProcess_Demo
