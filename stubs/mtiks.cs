// Stands in for com.mtiks.winmobile.mtiks (the mtiks analytics service): events go to the log only.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace com.mtiks.winmobile
{
    public class mtiks
    {
        public static readonly mtiks Instance = new mtiks();

        public void postEventAttributes(string in_EventName, Dictionary<string, string> in_Attributes)
        {
            string line = "[mtiks] " + in_EventName;
            if (in_Attributes != null)
            {
                foreach (KeyValuePair<string, string> kvp in in_Attributes)
                    line += " | " + kvp.Key + " = " + kvp.Value;
            }
            Console.WriteLine(line);
            Debug.WriteLine(line);
        }
    }
}
