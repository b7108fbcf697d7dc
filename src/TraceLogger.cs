/*
 * Writes messages to System.Diagnostics.Trace, one line per call, each prefixed with a timestamp
 * in local time, UTC or both, with or without LOC/UTC labels. Every method passes the message
 * through ReplaceNewlines first, so multi-line text such as Program's banners stays on one trace
 * line. Output goes wherever the configured trace listeners send it.
 */
#region Using directives.

using System;
using System.Diagnostics;

#endregion

//! History:
//!
//! 1. Introduced write methods that write times both in local time and UTC; the order of the
//!    local/UTC time-pair varies depending on the write method, as follows:
//!
//!       WriteWithBothTimesLabeledUTCFirst(), WriteWithBothTimesUnlabeledUTCFirst(): UTC first;
//!       WriteWithBothTimesLabeledLocalFirst(), WriteWithBothTimesUnlabeledLocalFirst(): local first.
//
//! 2. Replace newlines in a message with " - ".

namespace VSHostingProcess_Demo
{
   internal class TraceLogger
   {
      #region Private fields.

      /// <summary>
      /// Filled as time, label, time, label, message; the local-first method, for example, yields
      /// "&lt;local&gt; (LOC) &lt;utc&gt; (UTC): text".
      /// </summary>
      private const string TPL_LABELED_BOTH_TIMES   = "{0} ({1}) {2} ({3}): {4}";
      private const string TPL_LABELED_LOCAL_TIME   = "{0} (LOC): {1}";
      private const string TPL_LABELED_UTC_TIME     = "{0} (UTC): {1}";

      private const string TPL_UNLABELED_TIME       = "{0}: {1}";
      /// <summary>
      /// The same time pair without labels, so only the order tells the two apart; the method name
      /// states which comes first.
      /// </summary>
      private const string TPL_UNLABELED_BOTH_TIMES = "{0} ({1}): {2}";

      private const string TRACE_LOG_NEWLINE_REPLACEMENT = " - ";

      private const string LABEL_LOCAL = "LOC";
      private const string LABEL_UTC   = "UTC";

      #endregion  // Private fields.

      #region Constructors and destructors.

      #endregion  // Constructors and destructors.

      #region Public methods.

      public static void WriteWithBothTimesLabeledLocalFirst (string pstrMessage)
      {
         // One UTC reading is taken and the local time is derived from it, so both printed times
         // denote the same instant; two separate clock reads could differ.
         DateTime dtmSnapUTC = DateTime.UtcNow;
         DateTime dtmSnapLocal = dtmSnapUTC.ToLocalTime ();

         Trace.WriteLine (String.Format (TPL_LABELED_BOTH_TIMES, dtmSnapLocal, LABEL_LOCAL
                     ,                                           dtmSnapUTC,   LABEL_UTC
                     ,                                           ReplaceNewlines (pstrMessage)));
      }  // WriteWithBothTimesLabeledLocalFirst

      /// <summary>
      /// Same single snapshot as the local-first method, with the UTC time and its label placed
      /// first.
      /// </summary>
      public static void WriteWithBothTimesLabeledUTCFirst (string pstrMessage)
      {
         DateTime dtmSnapUTC = DateTime.UtcNow;
         DateTime dtmSnapLocal = dtmSnapUTC.ToLocalTime ();

         Trace.WriteLine (String.Format (TPL_LABELED_BOTH_TIMES, dtmSnapUTC,   LABEL_UTC
                     ,                                           dtmSnapLocal, LABEL_LOCAL
                     ,                                           ReplaceNewlines (pstrMessage)));
      }  // WriteWithBothTimesLabeledUTCFirst

      public static void WriteWithBothTimesUnlabeledLocalFirst (string pstrMessage)
      {
         DateTime dtmSnapUTC = DateTime.UtcNow;
         DateTime dtmSnapLocal = dtmSnapUTC.ToLocalTime ();

         Trace.WriteLine (String.Format (TPL_UNLABELED_BOTH_TIMES, dtmSnapLocal, dtmSnapUTC
                     ,                                             ReplaceNewlines (pstrMessage)));
      }  // WriteWithBothTimesUnlabeledLocalFirst

      public static void WriteWithBothTimesUnlabeledUTCFirst (string pstrMessage)
      {
         DateTime dtmSnapUTC = DateTime.UtcNow;
         DateTime dtmSnapLocal = dtmSnapUTC.ToLocalTime ();

         Trace.WriteLine (String.Format (TPL_UNLABELED_BOTH_TIMES, dtmSnapUTC, dtmSnapLocal
                     ,                                             ReplaceNewlines (pstrMessage)));
      }  // WriteWithBothTimesUnlabeledUTCFirst

      /// <summary>
      /// The single-time methods read DateTime.Now or DateTime.UtcNow directly, since only one
      /// value is printed.
      /// </summary>
      public static void WriteWithLabeledLocalTime (string pstrMessage)
      {
         Trace.WriteLine (String.Format (TPL_LABELED_LOCAL_TIME, DateTime.Now, ReplaceNewlines (pstrMessage)));
      }  // WriteWithLabeledLocalTime

      public static void WriteWithUnlabeledLocalTime (string pstrMessage)
      {
         Trace.WriteLine (String.Format (TPL_UNLABELED_TIME, DateTime.Now, ReplaceNewlines (pstrMessage)));
      }  // WriteWithUnlabeledLocalTime

      public static void WriteWithLabeledUTCTime (string pstrMessage)
      {
         Trace.WriteLine (String.Format (TPL_LABELED_UTC_TIME, DateTime.UtcNow, ReplaceNewlines (pstrMessage)));
      }  // WriteWithLabeledUTCTime

      public static void WriteWithUnlabeledUTCTime (string pstrMessage)
      {
         Trace.WriteLine (String.Format (TPL_UNLABELED_TIME, DateTime.UtcNow, ReplaceNewlines (pstrMessage)));
      }  // WriteWithUnlabeledUTCTime

      #endregion  // Public methods.

      #region Private static methods.

      /// <summary>
      /// Only exact Environment.NewLine sequences are replaced. On Windows that is CR LF, so a lone
      /// LF or CR passes through unchanged, and a null message throws NullReferenceException.
      /// </summary>
      private static string ReplaceNewlines (string pstrMessage)
      {
         return pstrMessage.Replace (Environment.NewLine, TRACE_LOG_NEWLINE_REPLACEMENT);
      }  // ReplaceNewlines
   
      #endregion  // Private static methods.
   }  // class TraceLogger
}  // namespace VSHostingProcess_Demo
