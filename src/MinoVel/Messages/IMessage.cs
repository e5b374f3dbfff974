/*
 * Describes a reported message. GetFormat and GetArgs default to null when implementers omit them.
 */
namespace MinoVel.Messages;


public interface IMessage
{

    Severity GetSeverity();
    Category GetCategory();
    string GetId();
    string GetNotification();
    object GetDetail();

    /// <summary>
    /// aka message template
    /// </summary>
    string GetFormat() { return null; }

    object[] GetArgs() { return null; }
}
