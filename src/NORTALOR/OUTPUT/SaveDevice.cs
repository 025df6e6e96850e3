using System.IO.IsolatedStorage;

namespace NORTALOR.OUTPUT
{
    /// <summary>
    /// Questions about the game's store (the user's isolated storage, where World.cs keeps the worlds too).
    /// The container is the game's own store: its name ("CraftWorld") picks nothing else.
    /// </summary>
    public class SaveDevice
    {
        public bool FileExists(string in_Container, string in_FileName)
        {
            // in_Container plays no part. The name is looked up in the application's user store.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(in_FileName);
            }
        }

        /// <summary>
        /// The names of the folders at the top of the store, e.g. "World 1".
        /// </summary>
        public string[] GetDirectories(string in_Container)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only the folders at the store's root are returned, not nested ones. The array
                // stays usable after the store is disposed.
                return store.GetDirectoryNames("*");
            }
        }
    }
}
