/*
 * Callback shape for showing a titled message with a Bootstrap theme color.
 */
namespace MinoVel.Messages
{
    public delegate void ShowMessageBoardDelegate(string title, string message, BootstrapTheme bootstrapThemeColor);
}
