using System.IO;

namespace NORTALOR.OUTPUT
{
    /// <summary>
    /// Writes one save file's contents.
    /// </summary>
    public delegate void SaveTask(StreamWriter in_Writer);
}
