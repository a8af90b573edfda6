using System;
using System.Collections.Generic;

public class Mercenary
{
    /// <summary>
    /// When each character was last hired, so a character is hired once a day.
    /// </summary>
    [Serializable]
    public class Log
    {
        public List<Entry> entries = new List<Entry>();

        [Serializable]
        public class Entry
        {
            public long accountID;
            public int chaSlotIndex;
            // As DataManager packs it: date (Year*10000 + Month*100 + Day), hour, minute, second.
            public int[] timeStamp;
        }

        public void setTimeStamp(long accountID, int chaSlotIndex, int[] timeStamp)
        {
            entries.RemoveAll(entry => entry.accountID == accountID && entry.chaSlotIndex == chaSlotIndex);
            entries.Add(new Entry() { accountID = accountID, chaSlotIndex = chaSlotIndex, timeStamp = timeStamp });
        }

        public bool checkTimeStamp(long accountID, int chaSlotIndex, int[] timeNow)
        {
            Entry last = entries.Find(entry => entry.accountID == accountID && entry.chaSlotIndex == chaSlotIndex);
            return last == null || last.timeStamp[0] != timeNow[0];
        }
    }
}
