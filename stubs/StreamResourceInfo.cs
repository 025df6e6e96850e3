// Stands in for System.Windows.Resources.StreamResourceInfo (the Silverlight/phone runtime): a stream and its type.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream in_Stream, string in_ContentType)
        {
            Stream = in_Stream;
            ContentType = in_ContentType;
        }

        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
