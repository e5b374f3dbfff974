/*
 * Attribute carrying a snippet string, HTML documentation text and a ClassExt string, all settable
 * by constructor or named arguments.
 */
using System;

namespace Hi.ScriptApiUtils;

public class JsAceAttribute : Attribute
{
    public string Snippet { get; set; }
    public string DocContentHtml { get; set; }
    public string ClassExt { get; set; }

    /// <summary>
    /// Leaves all three properties null until named arguments assign them.
    /// </summary>
    public JsAceAttribute() { }
    public JsAceAttribute(string snippet) => Snippet = snippet;
    public JsAceAttribute(string snippet, string docHtml)
    {
        Snippet = snippet;
        DocContentHtml = docHtml;
    }
}
