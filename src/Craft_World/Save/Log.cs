/*
 * Writes a line to the console, prefixed with the 24-hour time of day.
 */
using System;

namespace Craft_World.Save
{
    public static class Log
    {
        public static void LogDumpData(string in_Data)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + in_Data);
        }
    }
}
