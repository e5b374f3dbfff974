/*
 * Message severity levels valued from Message at 0 up to Error at 4.
 */
namespace MinoVel.Messages
{
    public enum Severity
    {
        Message,
        Success,
        Progress,
        Warning,
        Error,
    }
}
