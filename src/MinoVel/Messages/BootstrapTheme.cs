/*
 * Lists the eight Bootstrap theme color names in lower case, primary through dark.
 */
namespace MinoVel.Messages
{
    public enum BootstrapTheme
    {
        primary,
        secondary,
        success,
        info,
        warning,
        danger,
        light,
        dark,
    }
}
