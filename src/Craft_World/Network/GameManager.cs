/*
 * Keeps a summary record for each world (name, creation and last-edit times, total play time and
 * terrain seed), plus the manager that finds worlds in save storage, loads their summaries and
 * seeds terrain noise. GameManager puts itself in the static GET when it is built and holds five
 * summary slots, each starting as an "EMPTY" placeholder. Scanning storage replaces slots based on
 * directory names. Each summary is read by handing its Load method to the save manager and written
 * the same way with Save, so those two must keep the same line order. LoadWorldSummary() needs
 * CurrentWorldSummary set first, for example by SetCurrentWorldName.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NORTALOR.OUTPUT;
using Craftworld.Peldeza.noise;
using Craftworld.Peldeza.generators;
using Craft_World.WorldEngine;

namespace Craft_World.Network
{
    public class WorldSummaryData
    {
        public const string SummaryFileName = "WorldSummary.dat";
        private string CurrentWorldName;
        public long WorldSizeBytes;
        public DateTime CreationDate;
        public DateTime LastEditDate;
        public TimeSpan TotalPlayTime;
        /// <summary>
        /// The default is replaced in the constructor and again by Load, which reads the value back
        /// from the summary file.
        /// </summary>
        public int Seed = 1337;

        public WorldSummaryData(string in_WorldName)
        {
            CurrentWorldName = in_WorldName;
            // The seed is the sum of the current millisecond, second, minute and hour, so it falls
            // in 0..1140; at 14:30:15.500 it is 500+15+30+14 = 559.
            Seed = (DateTime.Now.Millisecond + DateTime.Now.Second + DateTime.Now.Minute + DateTime.Now.Hour);
        }

        public long WorldSizeMB
        {
            get
            {
                // Integer division drops the fraction: 3,670,016 bytes gives 3.
                return WorldSizeBytes / 1024 / 1024;
            }
        }

        public double WorldSizeMBDouble
        {
            get
            {
                // Same size rounded to one decimal, so 3,670,016 bytes gives 3.5.
                return Math.Round(WorldSizeBytes / 1024f / 1024f, 1);
            }
        }

        public DateTime GetCreationDate
        {
            get { return CreationDate; }
        }

        private string WorldSummaryFileName
        {
            get
            {
                // Path of the summary file inside the world's own directory, e.g. "World
                // 1/WorldSummary.dat".
                return CurrentWorldName + "/" + SummaryFileName;
            }
        }

        public string GetCurrentWorldName
        {
            get { return CurrentWorldName; }
        }

        /// <summary>
        /// Reads lines in exactly the order Save writes them: name, creation ticks, edit ticks,
        /// days, hours, minutes, seconds, seed.
        /// </summary>
        public void Load(StreamReader sr)
        {
            //Get the world name, from the data we just saved
            CurrentWorldName = MyExtensions.ReadLine(CurrentWorldName, sr);

            //Grab all the save dates as well
            string DateData = sr.ReadLine();
            string EditDateData = sr.ReadLine();
            // A missing date line leaves that date at its default value, which LoadWorldSummary()
            // later treats as "not set".
            if (DateData != null)
                CreationDate = new DateTime(long.Parse(DateData));
            if (EditDateData != null)
                LastEditDate = new DateTime(long.Parse(EditDateData));

            //HOTFIX
            if (!g_SaveManager.GET.saveDevice.FileExists("CraftWorld", GetCurrentWorldName + "/" + SummaryFileName))
                CreationDate = DateTime.Now;

            //Then get the total play time
            int Days = int.Parse(sr.ReadLine());
            int Hours = int.Parse(sr.ReadLine());
            int Minutes = int.Parse(sr.ReadLine());
            int Seconds = int.Parse(sr.ReadLine());
            // Milliseconds were never saved, so a play time of 1.02:03:04.7 comes back as
            // 1.02:03:04.
            TotalPlayTime = new TimeSpan(Days, Hours, Minutes, Seconds);

            //And get the random seed
            Seed = MyExtensions.Read(int.MaxValue, sr);
        }

        public void Save(StreamWriter sw)
        {
            //Write the World Name first, we will need this one later
            MyExtensions.WriteLine(CurrentWorldName, sw);

            //Save the dates
            string CreationDateString, EditDateString;
            // Dates are stored as raw tick counts so that Load can rebuild them exactly with new
            // DateTime(long).
            CreationDateString = CreationDate.Ticks.ToString();
            EditDateString = LastEditDate.Ticks.ToString();
            MyExtensions.WriteLine(CreationDateString, sw);
            MyExtensions.WriteLine(EditDateString, sw);

            //Then the Play Times
            MyExtensions.WriteLine(TotalPlayTime.Days, sw);
            MyExtensions.WriteLine(TotalPlayTime.Hours, sw);
            MyExtensions.WriteLine(TotalPlayTime.Minutes, sw);
            MyExtensions.WriteLine(TotalPlayTime.Seconds, sw);

            //Then the random seed
            sw.WriteLine(Seed);
        }
    }

    public class GameManager
    {
        private static int SaveFileVersion = 1;
        public WorldSummaryData CurrentWorldSummary;

        //Non-Serialized   
        public static GameManager GET;
        private static int _LoadOrderID = 0;
        public static int GetLoadOrderID()
        {
            return _LoadOrderID;
        }

        public List<WorldSummaryData> WorldSummaries = new List<WorldSummaryData>(5);
        public List<string> WorldNamesOnDisk = new List<string>();
        public World world;
        
        public GameManager()
        {
            // Whatever instance was built most recently becomes the shared one that other code
            // reaches through GET.
            GET = this;
            world = new World();

            //Add 5 empty ones
            for (int i = 0; i < 5; i++)
                WorldSummaries.Add(new WorldSummaryData("EMPTY"));

            world.Initialize();
        }

        public void SetCurrentWorldName(string in_World)
        {
            CurrentWorldSummary = new WorldSummaryData(in_World);
        }

        /// <summary>
        /// Resets all five slots, then scans the "CraftWorld" save area for directories whose name
        /// contains "World" and that hold a summary file.
        /// </summary>
        public void LoadWorldNamesOnDisk()
        {
            //First we wipe out any existing world summaries
            for (int i = 0; i < WorldSummaries.Count; ++i)
                WorldSummaries[i] = new WorldSummaryData("EMPTY");
            WorldNamesOnDisk.Clear();

            //Then we load the data
            string[] AllDirectories = g_SaveManager.GET.saveDevice.GetDirectories("CraftWorld");

            for (int i = 0; i < AllDirectories.Length; ++i)
            {
                //Check to make sure it is a valid world with the summary file
                if (AllDirectories[i].Contains("World") && g_SaveManager.GET.saveDevice.FileExists("CraftWorld",
                    AllDirectories[i] + "/" + WorldSummaryData.SummaryFileName))
                {
                    WorldNamesOnDisk.Add(AllDirectories[i]);

                    //We only allow US world saves!
                    if (AllDirectories[i].Contains("1"))
                    {
                        WorldSummaryData SummaryData = new WorldSummaryData("World " + 1);
                        SummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(SummaryData.GetCurrentWorldName + "/SaveCache.cache");
                        LoadWorldSummary(SummaryData);
                        WorldSummaries[0] = SummaryData;
                    }
                    else if(AllDirectories[i].Contains("2"))
                    {
                        WorldSummaryData SummaryData = new WorldSummaryData("World " + 2);
                        SummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(SummaryData.GetCurrentWorldName + "/SaveCache.cache");
                        LoadWorldSummary(SummaryData);
                        WorldSummaries[1] = SummaryData;
                    }
                    else if(AllDirectories[i].Contains("3"))
                    {
                        WorldSummaryData SummaryData = new WorldSummaryData("World " + 3);
                        SummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(SummaryData.GetCurrentWorldName + "/SaveCache.cache");
                        LoadWorldSummary(SummaryData);
                        WorldSummaries[2] = SummaryData;
                    }
                    else if(AllDirectories[i].Contains("4"))
                    {
                        WorldSummaryData SummaryData = new WorldSummaryData("World " + 4);
                        SummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(SummaryData.GetCurrentWorldName + "/SaveCache.cache");
                        LoadWorldSummary(SummaryData);
                        WorldSummaries[3] = SummaryData;
                    }
                    else if(AllDirectories[i].Contains("5"))
                    {
                        WorldSummaryData SummaryData = new WorldSummaryData("World " + 5);
                        SummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(SummaryData.GetCurrentWorldName + "/SaveCache.cache");
                        LoadWorldSummary(SummaryData);
                        WorldSummaries[4] = SummaryData;
                    }
                    else
                    {
                        // A valid world directory with no digit 1 to 5 does not fill a slot;
                        // instead an analytics event reports which of the five slots are currently
                        // filled, as "True"/"False" strings.
                        Dictionary<string, string> EventDictionary = new Dictionary<string, string>();

                        EventDictionary.Add("World 1", (WorldSummaries[0].GetCurrentWorldName != "EMPTY").ToString());
                        EventDictionary.Add("World 2", (WorldSummaries[1].GetCurrentWorldName != "EMPTY").ToString());
                        EventDictionary.Add("World 3", (WorldSummaries[2].GetCurrentWorldName != "EMPTY").ToString());
                        EventDictionary.Add("World 4", (WorldSummaries[3].GetCurrentWorldName != "EMPTY").ToString());
                        EventDictionary.Add("World 5", (WorldSummaries[4].GetCurrentWorldName != "EMPTY").ToString());
                        
                        com.mtiks.winmobile.mtiks.Instance.postEventAttributes("Worlds Used", EventDictionary);
                    }
                }
            }
        }

        public void LoadMap()
        {
            //Get us in order
            LightingManager.Startup();
            // Runs after Startup, so the pipeline is left with a fresh empty block queue (initial
            // capacity 1024) whatever Startup put there.
            LightingManager.LM_PipeLine.BlocksToProcess = new Queue<NORTALOR.MATH.Point3D>(1024);
        }

        public void SaveWorldSummary()
        {
            //Don't waste time saving a bunch of null entries
            if (CurrentWorldSummary == null)
                return;

            //Save data, for redundancy, just save all time records
            CurrentWorldSummary.LastEditDate = DateTime.Now;
            
            g_SaveManager.GET.Save(CurrentWorldSummary.Save, WorldSummaryData.SummaryFileName, CurrentWorldSummary.GetCurrentWorldName, false);
        }
        
        public void LoadWorldSummary()
        {
            LoadWorldSummary(CurrentWorldSummary);

            //HOTFIX
            if (CurrentWorldSummary.GetCreationDate == DateTime.MinValue)
                CurrentWorldSummary.CreationDate = DateTime.Now;

            //Load it up!
            ChunkGenerator._pGen1 = new PerlinNoise(CurrentWorldSummary.Seed);
            ChunkGenerator._pGen2 = new PerlinNoise(CurrentWorldSummary.Seed + 1);
            ChunkGenerator._pGen3 = new PerlinNoise(CurrentWorldSummary.Seed + 2);
            ChunkGenerator._pGen4 = new PerlinNoise(CurrentWorldSummary.Seed + 3);
            ChunkGenerator._pGen5 = new PerlinNoise(CurrentWorldSummary.Seed + 4);
            ChunkGenerator._pGen6 = new PerlinNoise(CurrentWorldSummary.Seed + 5);
        }

        /// <summary>
        /// Fills the given summary from its directory's summary file, then sets its size from that
        /// world's SaveCache.cache.
        /// </summary>
        public void LoadWorldSummary(WorldSummaryData in_WorldSummaryData)
        {
            g_SaveManager.GET.Load(in_WorldSummaryData.Load, WorldSummaryData.SummaryFileName, in_WorldSummaryData.GetCurrentWorldName + "/", true, false);
            //Then we load up the cached data
            in_WorldSummaryData.WorldSizeBytes = World.GetSizeOfDataInSaveCache(in_WorldSummaryData.GetCurrentWorldName + "/SaveCache.cache");
        }
    }
}
