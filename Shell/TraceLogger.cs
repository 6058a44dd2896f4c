using System.Diagnostics;
using Microsoft.Practices.Prism.Logging;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Writes the modules' log messages to the trace listeners.
    /// </summary>
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Trace.WriteLine(string.Format("{0} ({1}): {2}", category, priority, message));
        }
    }
}
