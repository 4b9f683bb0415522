using System;

namespace Gardatra.APUtil
{
    /// <summary>
    /// Verwaltung der Module des Host-Programms
    /// </summary>
    public static class APModules
    {
        /// <summary>
        /// Gibt die noch verbliebenen COM-Objekte frei, bevor das Programm endet.
        /// </summary>
        public static void DoShutDown()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
