/*
 * Wraps a possibly null Version for comparisons.
 */
using System;

namespace MinoVel.XmlUtils;

public class ProjectApiVersion
{
    private readonly Version _version;

    public Version Version => _version;

    public ProjectApiVersion(Version version)
    {
        _version = version;
    }

    public bool IsOlderThan(Version version)
    {
        // A null version never counts as older. For example, 1.2 against 1.3 gives true, and equal
        // versions give false.
        return Version != null && Version < version;
    }
}
