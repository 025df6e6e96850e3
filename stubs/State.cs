// Stands in for PerformanceUtility.GameDebugTools.State (the XNA GameDebugTools sample): the console's state.
namespace PerformanceUtility.GameDebugTools
{
    public enum State
    {
        Closed,
        Full,
    }
}
