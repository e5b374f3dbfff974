/*
 * Exposes Roslyn script options plus a shared dictionary of globals keyed by object.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Scripting;

namespace Hi.ScriptApiUtils;

public interface ICsScriptApi
{
    ScriptOptions ScriptOptions { get; set; }
    Dictionary<object, object> Global { get; }
}
