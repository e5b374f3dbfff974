/*
 * A record pairing an Stl with its IGetStl source, whose ToString writes text from ml.pu, then
 * Stl, then Source, then a closing brace.
 */
namespace SyraVo;

using System.Text;
using System.Runtime.CompilerServices;

public sealed record class StlBody(Stl Stl, IGetStl Source)
{
    public Stl Stl { get; init; } = Stl;
    public IGetStl Source { get; init; } = Source;

    #region core

    public override string ToString()
    {
        var b = new StringBuilder();

        b.Append(ml.pu.X());
        b.Append(ml.pu.x());
        // PrintMembers always returns true, so the space is always written.
        if (PrintMembers(b)) { b.Append(' '); }
        b.Append('}'); var r = b.ToString();

        return r;
    }

    private bool PrintMembers(StringBuilder b)
    {
        // This throws when the stack runs low, before printing Stl and Source, which may nest
        // deeply.
        RuntimeHelpers.EnsureSufficientExecutionStack();

        b.Append(ml.pu.Y());
        b.Append(Stl);
        b.Append(ml.pu.y());
        b.Append(Source);

        return true;
    }

    #endregion core
}
