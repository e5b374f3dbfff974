/*
 * Groups messages into system, unsupported, validation or configuration categories.
 */
namespace MinoVel.Messages
{
    public enum Category
    {
        System,
        Unsupported,
        Validation,
        Configuration,
    }
}
