// Stands in for PerformanceUtility.GameDebugTools.IDebugCommandHost (the XNA GameDebugTools sample):
// what a console command is handed so it can answer.
using System.Collections.Generic;

namespace PerformanceUtility.GameDebugTools
{
    public delegate void DebugCommandExecute(IDebugCommandHost host, string command, IList<string> arguments);

    public interface IDebugCommandHost
    {
        void Echo(string text);
    }
}
