using System.IO;

namespace NORTALOR.OUTPUT
{
    /// <summary>
    /// Reads one save file's contents.
    /// </summary>
    public delegate void LoadTask(StreamReader in_Reader);
}
