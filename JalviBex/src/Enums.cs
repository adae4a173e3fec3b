/*
 * Declares the states a transfer form passes through, the row actions a user can apply, and a
 * Status pairing a state with an identifier.
 */
namespace JalviBex
{
    public enum FormState : int
    {
        NotStarted,
        Initializing,
        Paused,
        ErrorPause,
        Complete,
        Completing,
        InProgress,
        Resuming,
        New,
        DialogClosed,
        Errored
    }

    public enum RowActionType : int
    {
        Resume,
        Pause,
        Delete
    }

    public struct Status
    {
        public FormState State;
        public string Identifier;
    }
}
