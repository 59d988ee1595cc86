using System;

namespace RENSATRA.QQAssistant.Core.Service
{
    public static class StateService
    {
        /// <summary>
        /// True when the program was started by the AUTORUN argument of the Run entry.
        /// </summary>
        public static bool IsAutoRun;

        public static DateTime ApplicationStartTime;
    }
}
