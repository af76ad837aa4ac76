// Stand-in for the TransformLib library, which no registry serves: only the session lookup that
// ShowToast calls before it launches the notifier.
using System;
using System.Runtime.InteropServices;

namespace TransformLib.LibToastLauncher
{
    public static class SessionFinder
    {
        [DllImport("kernel32.dll")]
        static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// The active console session's id; throws when no session is attached to the console.
        /// </summary>
        public static uint GetLocalInteractiveSession()
        {
            uint sessionId = WTSGetActiveConsoleSessionId();
            if (sessionId == 0xFFFFFFFF)
            {
                throw new InvalidOperationException("No interactive session");
            }
            return sessionId;
        }
    }
}
