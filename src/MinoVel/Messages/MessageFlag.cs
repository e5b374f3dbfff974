/*
 * Message kinds where Exception, Error and Warning are 0 to 2, then Progress jumps to 4, so
 * Success is 5, Message 6 and Info 7.
 */
namespace MinoVel.Messages
{
    public enum MessageFlag
    {
        Exception,
        Error,
        Warning,
        Progress = 4,
        Success,
        Message,
        Info,
    }
}
