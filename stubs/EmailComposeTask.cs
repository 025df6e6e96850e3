// Stands in for Microsoft.Phone.Tasks.EmailComposeTask (Windows Phone's mail app): Show() logs the mail.
using System;

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To;
        public string Subject;
        public string Body;

        public void Show()
        {
            Console.WriteLine("[EmailComposeTask] To: " + To + " | Subject: " + Subject + " | Body: " + Body);
        }
    }
}
