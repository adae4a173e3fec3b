/*
 * Three outcomes: success, general failure, and a CRC check failure.
 */
namespace MimeTro
{
    public enum CompleteState
    {
        Success,
        Failure,
        CRCFailure
    }
}
