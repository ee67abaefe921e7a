using System;

namespace TELVENIA.Device
{
    /// <summary>
    /// A class representing one entry of the operation journal.
    /// </summary>
    [Serializable]
    public class OperationJournalEntry
    {
        /// <summary>
        /// Constructs an OperationJournalEntry.
        /// </summary>
        public OperationJournalEntry()
        {
        }

        /// <summary>The number of the entry.</summary>
        public uint Number;

        /// <summary>The time of the entry.</summary>
        public DateTime Timestamp;

        /// <summary>The component the entry refers to.</summary>
        public string Component;

        /// <summary>The comment of the entry.</summary>
        public string Comment;

        /// <summary>The author of the entry.</summary>
        public string Author;
    }
}
