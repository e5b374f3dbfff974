/*
 * Exposes the Roslyn scripting ScriptOptions held by a session shell, read-only.
 */
using MinoVel;

namespace Hi.SessionShellUtils
{
    public interface ISessionShell
    {
        Microsoft.CodeAnalysis.Scripting.ScriptOptions ScriptOptions { get; }
    }
}
