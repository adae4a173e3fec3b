namespace JalviBex.Upload
{
    /// <summary>
    /// Progress report of an upload: the state's name and, while sending, the byte counts.
    /// </summary>
    public class NotificationState
    {
        public string State;
        public long CompletedBytes;
        public long TotalBytes;

        public NotificationState(string state)
        {
            State = state;
        }
    }
}
