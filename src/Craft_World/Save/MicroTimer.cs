using System.Diagnostics;

namespace Craft_World.Save
{
    /// <summary>
    /// Times one step of the world pipeline (load, generate, light, build).
    /// </summary>
    public class MicroTimer
    {
        public string Name;
        private readonly Stopwatch Watch = new Stopwatch();

        /// <summary>
        /// in_StartNow false leaves the watch stopped until Start is called.
        /// </summary>
        public MicroTimer(string in_Name, bool in_StartNow)
        {
            Name = in_Name;
            if (in_StartNow)
            {
                Watch.Start();
            }
        }

        /// <summary>
        /// Stopwatch.Start resumes without resetting, so time adds up across Start and Stop pairs.
        /// </summary>
        public void Start()
        {
            Watch.Start();
        }

        /// <summary>
        /// Stops the timer; in_Report writes the time to the debug output.
        /// </summary>
        public void Stop(bool in_Report)
        {
            Watch.Stop();
            if (in_Report)
            {
                // Name is joined straight to the number, so it must carry its own separator.
                Debug.WriteLine(Name + ElapsedMilliseconds() + " ms");
            }
        }

        public double ElapsedMilliseconds()
        {
            return Watch.Elapsed.TotalMilliseconds;
        }
    }
}
