/*
 * Collects console debugging helpers: a native debug variable in core.dll, a shared object slot
 * and dictionary, a replaceable line writer, and a static counter used to pause execution. The
 * letter-named methods combine three steps. C increments the counter, S writes text through
 * WriteLineAction, and P waits for a key once the counter reaches a threshold.
 */
namespace MinoVel.Messages;

using Hi.Logic.Util;
using Hi.XGenerationTools;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

public static class DebugUtil
{
    const string CP = "core.dll";

    [DllImport(CP, EntryPoint = "debug_util__set_debug_var")]
    private static extern void SetDebugVar(int value);

    [DllImport(CP, EntryPoint = "debug_util__get_debug_var")]
    private static extern int GetDebugVar();

    /// <summary>
    /// Each get or set calls into the native library, and nothing is cached on the managed side.
    /// </summary>
    public static int NativeDebugVar
    {
        get => GetDebugVar();
        set => SetDebugVar(value);
    }

    static object debugee;
    public static object Debugee
    {
        get
        {
            return debugee;
        }
        set
        {
            debugee = value;
        }
    }

    static readonly Dictionary<object, object> data = new Dictionary<object, object>();
    public static Dictionary<object, object> Data { get => data; }

    static Action<string> writeLineAction = Console.WriteLine;
    static DebugUtil()
    {
        var now = DateTime.Now.ToString(3062.Text());
        // The static constructor replaces the default writer. Every line then goes to the console
        // and is also appended to a file whose name includes the start time, formatted once.
        writeLineAction = msg =>
        {
            Console.WriteLine(msg);
            lock (now)
                File.AppendAllText(7697.Text() + now + 724.Text(), msg + Environment.NewLine);
        };
    }

    public static Action<string> WriteLineAction
    {
        get => writeLineAction;
        set => writeLineAction = value;
    }
    // this one is more for seting program breakpoints
    static int count = 0;
    public static int Count { get => count; set => count = value; }


    public static int C()
    {
        Count++;
        return Count;
    }


    /// <summary>
    /// With the default p of 0, any non-negative Count meets the threshold, so the call waits for a
    /// key.
    /// </summary>
    public static int P(int p = 0)
    {
        if (Count >= p)
            Console.ReadKey();
        return Count;
    }

    public static int CSP(int p = 0, string shownText = null)
    {
        C();
        S(shownText);
        P(p);
        return Count;
    }

    public static int CPS(int p = 0, string text = null)
    {
        C();
        if (Count >= p)
        {
            S(text);
            Console.ReadKey();
        }
        return Count;
    }


    // shows the program has reached this point without necessarily stopping
    public static int S(string shownText = null)
    {
        shownText ??= "Reached";
        WriteLineAction?.Invoke(shownText);
        return Count;
    }

    public static int WriteLine(string shownText = null)
    {
        return S(shownText);
    }

    public static int CS(string shownText = null)
    {
        C();
        S(shownText);
        return Count;
    }

    public static int SP(int p = 0, string shownText = null)
    {
        S(shownText);
        P(p);
        return Count;
    }
}
