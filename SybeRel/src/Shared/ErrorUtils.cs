/*
 * Forwards an exception to the shared JalraRia error reporter, labelled with the game name; the
 * two methods differ only in the final flag, which is true for the silent variant.
 */
using System;
using JalraRia;

namespace JalraRia.SybeRel.Shared
{
    public static class ErrorUtils
    {
        public static void ReportError(Exception exception, string gameName)
        {
            global::JalraRia.ErrorUtils.ReportError(exception, String.Empty, String.Format("UnrealEd for {0}", gameName), false);
        }

        public static void ReportErrorSilently(Exception exception, string gameName)
        {
            global::JalraRia.ErrorUtils.ReportError(exception, String.Empty, String.Format("UnrealEd for {0}", gameName), true);
        }
    }
}
