// Stands in for System.Windows.Application.GetResourceStream (the Silverlight/phone runtime):
// opens the named file from the game's content folder (Content/ beside the program).
using System;
using System.IO;
using System.Windows.Resources;

namespace System.Windows
{
    public static class Application
    {
        public static StreamResourceInfo GetResourceStream(Uri in_UriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content",
                in_UriResource.OriginalString.Replace('\\', '/').TrimStart('/'));

            if (!File.Exists(path))
                return null;

            return new StreamResourceInfo(File.OpenRead(path), null);
        }
    }
}
