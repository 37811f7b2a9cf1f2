using System.Diagnostics;

namespace Intel.EVLEVIA.Utils
{
    /// <summary>
    /// Writes the library's messages to the trace listeners of the hosting program.
    /// </summary>
    public sealed class EvleviaLogger
    {
        private static readonly EvleviaLogger _instance = new EvleviaLogger();

        private EvleviaLogger()
        {
        }

        public static EvleviaLogger Instance
        {
            get
            {
                return _instance;
            }
        }

        public void Error(string message)
        {
            Trace.TraceError(message);
        }
    }
}
