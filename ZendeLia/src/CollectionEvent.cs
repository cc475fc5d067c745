namespace ZendeLia
{
    /// <summary>
    /// Current status of a FLP link collection event.
    /// </summary>
    public class CollectionEvent
    {
        public CollectionEvent()
        { }

        public string histServer;
        public string histTag;
        public string dbServer;
        public string dbName;
        public string status;
        public string eventDate;
        public string value;
        /// <summary>
        /// Each event gets its own FLP instance, and pullData starts true.
        /// </summary>
        public FLP flp = new FLP();
        public bool pullData = true;
    }
}
