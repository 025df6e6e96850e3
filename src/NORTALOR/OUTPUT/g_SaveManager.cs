using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;

namespace NORTALOR.OUTPUT
{
    /// <summary>
    /// Saves and loads the game's text files in the user's isolated storage, the store World.cs uses,
    /// so a world's summary, player, items and regions sit together under "World N/".
    /// </summary>
    public class g_SaveManager
    {
        public static g_SaveManager GET = new g_SaveManager();

        public SaveDevice saveDevice = new SaveDevice();

        // Saves come from the game and the region thread at once.
        private readonly object StoreLock = new object();

        #region Save

        public void Save(SaveTask in_Task, string in_FileName, bool in_Async)
        {
            // An empty directory puts the file at the store's root.
            Save(in_Task, in_FileName, "", in_Async);
        }

        /// <summary>
        /// Writes in_FileName in the folder in_Directory (no trailing "/"), made when missing.
        /// </summary>
        public void Save(SaveTask in_Task, string in_FileName, string in_Directory, bool in_Async)
        {
            // When queued, this returns before the file is written. An exception from the task is
            // raised on a pool thread, not to the caller.
            if (in_Async)
                ThreadPool.QueueUserWorkItem(delegate { DoSave(in_Task, in_FileName, in_Directory); });
            else
                DoSave(in_Task, in_FileName, in_Directory);
        }

        private void DoSave(SaveTask in_Task, string in_FileName, string in_Directory)
        {
            // Saves and loads share this one lock, so a load never reads a file that a save is
            // still writing.
            lock (StoreLock)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string path = in_FileName;
                    if (!string.IsNullOrEmpty(in_Directory))
                    {
                        // Trailing slashes are dropped so exactly one separator is added. "World
                        // 1/" and "World 1" both give "World 1/a.txt".
                        string directory = in_Directory.TrimEnd('/');
                        if (!store.DirectoryExists(directory))
                            store.CreateDirectory(directory);
                        path = directory + "/" + in_FileName;
                    }

                    // FileMode.Create truncates an existing file, so the task's output replaces
                    // the old contents entirely.
                    using (IsolatedStorageFileStream stream = store.OpenFile(path, FileMode.Create))
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // The writer is flushed and closed when the task returns. Everything must
                        // be written before then, and the writer must not be kept.
                        in_Task(writer);
                    }
                }
            }
        }

        #endregion

        #region Load

        public void Load(LoadTask in_Task, string in_FileName, bool in_OnlyIfExists)
        {
            // Runs on the calling thread and reads from the store's root.
            Load(in_Task, in_FileName, "", in_OnlyIfExists, false);
        }

        /// <summary>
        /// Reads in_DirectoryPath + in_FileName (the directory given with its trailing "/").
        /// in_OnlyIfExists: a missing file is skipped and the task not run.
        /// </summary>
        public void Load(LoadTask in_Task, string in_FileName, string in_DirectoryPath, bool in_OnlyIfExists, bool in_Async)
        {
            if (in_Async)
                ThreadPool.QueueUserWorkItem(delegate { DoLoad(in_Task, in_FileName, in_DirectoryPath, in_OnlyIfExists); });
            else
                DoLoad(in_Task, in_FileName, in_DirectoryPath, in_OnlyIfExists);
        }

        private void DoLoad(LoadTask in_Task, string in_FileName, string in_DirectoryPath, bool in_OnlyIfExists)
        {
            // This is plain concatenation. Unlike Save, the directory must already end in "/",
            // e.g. "World 1/" + "a.txt".
            string path = in_DirectoryPath + in_FileName;

            lock (StoreLock)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The existence check and the open happen under the same lock, so no save can
                    // slip between them. Without in_OnlyIfExists, a missing file makes OpenFile
                    // throw.
                    if (in_OnlyIfExists && !store.FileExists(path))
                        return;

                    using (IsolatedStorageFileStream stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        in_Task(reader);
                    }
                }
            }
        }

        #endregion
    }
}
