using MinoVel.Messages;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace MinoVel.PathUtils;

/// <summary>
/// The file-access policy: which directories the node may touch for scripted
/// I/O, and whether those directories may be written to at all.
/// </summary>
public sealed class PathPolicy
{
    /// <summary>
    /// The permissive policy: any path any caller supplies is accepted.
    /// This is what normal (unrestricted) execution uses, and the policy
    /// <see cref="Current"/> returns until a binary configures one.
    /// </summary>
    private static readonly PathPolicy unrestricted = new PathPolicy();
    /// <summary>
    /// Guards both configured and currentRead, so the check that nothing has read Current and the
    /// install happen as one step.
    /// </summary>
    private static readonly object syncRoot = new object();

    /// <summary>
    /// Directories of every granted root, read-only ones included; passed as the permitted set to
    /// the checks.
    /// </summary>
    private readonly string[] rootDirectories;
    /// <summary>
    /// Only the read-only roots' directories; handed to the checks only when writing, or always for
    /// removals, package entries and created directories.
    /// </summary>
    private readonly string[] readOnlyDirectories;

    /// <summary>
    /// The roots the policy grants, in the order they were configured. Empty
    /// on the unrestricted policy, which grants nothing specific—it accepts
    /// every path instead.
    /// </summary>
    private readonly IReadOnlyList<PathRoot> grantedRoots;
    /// <summary>
    /// False only on the private constructor's instance, so only Unrestricted skips enforcement.
    /// </summary>
    private readonly bool isRestricted;

    /// <summary>
    /// Null until TryConfigure installs a policy; it is never reset, so at most one policy is ever
    /// installed.
    /// </summary>
    private static PathPolicy configured;

    /// <summary>
    /// Whether anything has read <see cref="Current"/>. Once it has, the policy
    /// is already in effect and can no longer be replaced.
    /// </summary>
    private static bool currentRead;
    /// <summary>
    /// Used only for the shared Unrestricted instance; every public construction yields a
    /// restricted policy.
    /// </summary>
    private PathPolicy()
    {
        grantedRoots = Array.Empty<PathRoot>();
        rootDirectories = Array.Empty<string>();
        readOnlyDirectories = Array.Empty<string>();

        isRestricted = false;
    }

    /// <summary>
    /// Creates a policy granting the given roots.
    /// </summary>
    public PathPolicy(IEnumerable<PathRoot> roots)
    {
        // A null sequence throws here, but a null element throws ArgumentException while being
        // copied below.
        ArgumentNullException.ThrowIfNull(roots);

        // ToArray takes a snapshot, so later changes to the caller's sequence can't alter the
        // policy, and the order is kept for SameAs and Roots.
        grantedRoots = roots.Select(root => root ?? throw new ArgumentException(ml.pu.di(), nameof(roots))).ToArray();
        // Roots is grantedRoots, which must already be assigned by this point.
        rootDirectories = Roots.Select(root => root.Directory).ToArray();
        // A root listed twice appears twice here; the checks treat each entry alike, so duplicates
        // only repeat work.
        readOnlyDirectories = Roots.Where(root => root.IsReadOnly).Select(root => root.Directory).ToArray();

        // Set even for an empty root list, so a policy with no roots refuses every path rather
        // than accepting them all.
        isRestricted = true;
    }

    /// <summary>
    /// The permissive policy, returned by <see cref="Current"/> when nothing
    /// has been configured. Grants nothing specific and accepts every path.
    /// </summary>
    public static PathPolicy Unrestricted => unrestricted;

    /// <summary>
    /// The roots this policy grants, with their read-only flags, in the order
    /// they were configured. Empty on <see cref="Unrestricted"/>, which grants
    /// nothing specific—it accepts every path instead.
    /// </summary>
    /// <remarks>
    /// This is the same order the configured pairs were handed over in, so a
    /// caller can match entries back to whatever it used to build the policy.
    /// </remarks>
    public IReadOnlyList<PathRoot> Roots => grantedRoots;

    /// <summary>
    /// <c>true</c> for a policy that enforces; <c>false</c> for Unrestricted.
    /// </summary>
    public bool IsRestricted => isRestricted;

    /// <summary>
    /// The policy in effect: the one <see cref="Configure"/> installed, or
    /// <see cref="Unrestricted"/> if none has been installed. Reading it locks
    /// the policy in place for the life of the process, so a later
    /// <see cref="Configure"/> call throws rather than silently taking effect.
    /// </summary>
    public static PathPolicy Current
    {
        get
        {
            lock (syncRoot)
            {
                // Set before returning so a Configure racing this read fails, instead of changing
                // the policy after someone has already acted on the old one.
                currentRead = true;

                return configured ?? Unrestricted;
            }
        }
    }

    /// <summary>
    /// Installs the policy for the rest of the process. Must happen before
    /// anything has read <see cref="Current"/>—after that the policy is already
    /// in effect and cannot be replaced.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// A different policy is already in effect.
    /// </exception>
    public static void Configure(PathPolicy policy)
    {
        // TryConfigure also returns true for a policy equal to the one in effect, so configuring
        // the same roots twice doesn't throw.
        if (!PathPolicy.TryConfigure(policy))
        {
            // Reading Current here to describe it also marks the policy as read, which is harmless
            // since installing has already failed.
            throw new InvalidOperationException($"A different path policy is already in effect ({PathPolicy.Current}); can't configure {policy}." + ml.pu.CF());
        }
    }

    /// <summary>
    /// Installs the policy for the rest of the process, or confirms that it is
    /// already in effect. Like <see cref="Configure"/>, it must happen before
    /// anything has read <see cref="Current"/>. Once that has happened, a
    /// <paramref name="policy"/> equal to the one in effect is taken as
    /// configured; anything else is refused and <see langword="false"/> is
    /// returned.
    /// </summary>
    public static bool TryConfigure(PathPolicy policy)
    {
        ArgumentNullException.ThrowIfNull(policy);

        lock (syncRoot)
        {
            // Installs only when nothing is configured and no one has read Current; once either
            // holds, the policy can only be confirmed, never replaced.
            if (configured is null && !currentRead)
            {
                configured = policy;

                return true;
            }

            // After Current was read with nothing configured, only an unrestricted policy counts
            // as equal, so a restricted one is refused.
            return (configured ?? Unrestricted).SameAs(policy);
        }
    }

    private bool SameAs(PathPolicy other)
    {
        // Comparison is positional: the same roots in a different order count as a different
        // policy.
        if (IsRestricted != other.IsRestricted || Roots.Count != other.Roots.Count)
        {
            return false;
        }

        for (int index = 0; index < Roots.Count; index++)
        {
            if (Roots[index].IsReadOnly != other.Roots[index].IsReadOnly || !global::A.C.A(Roots[index].Directory, other.Roots[index].Directory))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Resolves <paramref name="path"/> against <paramref name="baseDirectory"/>
    /// and reports whether the result is permitted. On success
    /// <paramref name="resolved"/> is the normalized absolute path to use in
    /// place of the original. On failure it is <see langword="null"/> and
    /// <paramref name="refusal"/> says why. Never throws.
    /// </summary>
    /// <param name="access">
    /// What the caller intends to do. A read-only root permits <see cref="PathAccess.Read"/>
    /// and refuses <see cref="PathAccess.Write"/>.
    /// </param>
    public bool TryResolve(string baseDirectory, string path, PathAccess access, out string resolved, out PathRefusal refusal)
    {
        resolved = null;

        if (!IsRestricted)
        {
            // Unrestricted just normalizes the path, without any root checks.
            return TryGetFullPath(baseDirectory, path, out resolved, out refusal);
        }

        string r;

        if (!PathUtil.A(baseDirectory, path, out r, out refusal))
        {
            return false;
        }

        // Read-only roots are passed only for writes, so reading under a read-only root succeeds
        // while writing there is refused.
        refusal = PathUtil.A(rootDirectories, rootDirectories, rootDirectories, access == PathAccess.Write ? readOnlyDirectories : null, r, false);

        if (refusal != PathRefusal.None)
        {
            return false;
        }

        // resolved stays null on every refusal path and is set only once the check passes.
        resolved = r;

        return true;
    }

    /// <summary>
    /// Resolves <paramref name="path"/> against <paramref name="baseDirectory"/>
    /// and checks it with the policy, reporting any refusal to the script's own
    /// message handling. On success <paramref name="resolved"/> is the
    /// normalized absolute path to use in place of the original
    /// <paramref name="path"/>; on failure the caller should skip the
    /// operation—the refusal has already been reported.
    /// </summary>
    /// <param name="access">
    /// What the caller intends to do. A read-only root permits <see cref="PathAccess.Read"/>
    /// and refuses <see cref="PathAccess.Write"/>.
    /// </param>
    public bool TryResolve(string baseDirectory, string path, PathAccess access, IProgress<IMessage> messageProgress, out string resolved)
    {
        if (TryResolve(baseDirectory, path, access, out resolved, out PathRefusal refusal))
        {
            return true;
        }

        // Quotes the combined path rather than the resolved one, which is null on refusal.
        PathRefusalUtil.ReportPathRefusal(messageProgress, refusal, QuotedPath(baseDirectory, path));

        return false;
    }

    /// <summary>
    /// Resolves <paramref name="path"/> against <paramref name="baseDirectory"/>
    /// and checks it with the policy, failing if it isn't permitted. This is
    /// for callers that aren't scripts, and so have no message handling of
    /// their own to report a refusal through.
    /// </summary>
    /// <returns>
    /// The normalized absolute path to use in place of the original
    /// <paramref name="path"/>.
    /// </returns>
    /// <exception cref="PathRefusedException">
    /// <paramref name="path"/> isn't permitted.
    /// </exception>
    public string Resolve(string baseDirectory, string path, PathAccess access)
    {
        if (!TryResolve(baseDirectory, path, access, out string resolved, out PathRefusal refusal))
        {
            throw new PathRefusedException(refusal, QuotedPath(baseDirectory, path));
        }

        return resolved;
    }

    /// <summary>
    /// <paramref name="baseDirectory"/> with <paramref name="path"/> combined
    /// onto it, so a refusal can quote the full path that was refused rather
    /// than just what the script wrote.
    /// </summary>
    private static string QuotedPath(string baseDirectory, string path)
    {
        // Returns the path unchanged when it is null, empty or already rooted; only relative paths
        // are joined onto the base.
        if (string.IsNullOrEmpty(baseDirectory) || string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
        {
            return path;
        }

        return PathUtil.Combine(baseDirectory, path);
    }

    /// <summary>
    /// Resolves <paramref name="path"/> against <paramref name="root"/> and
    /// reports whether the result is permitted. On success
    /// <paramref name="resolved"/> is the normalized absolute path to use in
    /// place of the original. On failure it is <see langword="null"/> and
    /// <paramref name="refusal"/> says why. Never throws.
    /// </summary>
    /// <param name="access">
    /// Whether the caller means to write.
    /// </param>
    public bool TryResolveUnder(string root, string path, PathAccess access, out string resolved, out PathRefusal refusal)
    {
        resolved = null;

        if (!PathUtil.A(root, path, out string r, out refusal))
        {
            return false;
        }

        // Confinement is to root itself, with Foundations adding the policy's roots when root
        // isn't already under one of them.
        refusal = PathUtil.A([root], Foundations(root), rootDirectories, access == PathAccess.Write ? readOnlyDirectories : null, r, false);

        if (refusal != PathRefusal.None)
        {
            return false;
        }

        resolved = r;

        return true;
    }

    /// <summary>
    /// <see cref="TryResolveUnder(string, string, PathAccess, out string, out PathRefusal)"/>,
    /// but for a package entry: the read-only roots always count, and a link
    /// as the final component is followed like any other.
    /// </summary>
    public bool TryResolveEntryUnder(string root, string path, out string resolved, out PathRefusal refusal)
    {
        resolved = null;

        if (!PathUtil.A(root, path, out string r, out refusal))
        {
            return false;
        }

        // Unlike TryResolveUnder, read-only roots apply whatever the access, and the last argument
        // follows a final link.
        refusal = PathUtil.A([root], Foundations(root), rootDirectories, readOnlyDirectories, r, true);

        if (refusal != PathRefusal.None)
        {
            return false;
        }

        resolved = r;

        return true;
    }

    #region Constructed paths

    /// <summary>
    /// Confirms, as far as the policy can, that <paramref name="resolved"/> is
    /// the file the open <paramref name="handle"/> refers to—which
    /// <paramref name="resolved"/> must already have been checked for.
    /// <paramref name="access"/> is <see cref="PathAccess.Read"/> when the file
    /// is opened for reading only, <see cref="PathAccess.Write"/> otherwise.
    /// Unrestricted, this confirms nothing.
    /// </summary>
    public bool TryConfirmOpened(SafeFileHandle handle, string resolved, PathAccess access, out PathRefusal refusal)
    {
        // Checked before the unrestricted shortcut, so a null handle throws even when the policy
        // enforces nothing.
        ArgumentNullException.ThrowIfNull(handle);

        refusal = PathRefusal.None;

        if (!IsRestricted)
        {
            return true;
        }

        // The policy's own roots serve as both the roots and the foundations here.
        refusal = ConfirmHandle(rootDirectories, rootDirectories, handle, resolved, access);

        return refusal == PathRefusal.None;
    }

    /// <summary>
    /// <see cref="TryConfirmOpened"/>, throwing on refusal the way
    /// <see cref="Resolve"/> does—for code that isn't script, and so has no
    /// message handling of its own to report a refusal through.
    /// </summary>
    /// <exception cref="PathRefusedException">
    /// The opened file isn't verifiably within this policy.
    /// </exception>
    public void ConfirmOpened(SafeFileHandle handle, string resolved, PathAccess access)
    {
        if (!TryConfirmOpened(handle, resolved, access, out PathRefusal refusal))
        {
            throw new PathRefusedException(refusal, resolved);
        }
    }

    /// <summary>
    /// <see cref="TryConfirmOpened"/> against <paramref name="root"/>—what
    /// a confinement such as <see cref="PathPolicy.TryResolveUnder(string, string, PathAccess, out string, out PathRefusal)"/>
    /// permits.
    /// </summary>
    public bool TryConfirmOpenedUnder(string root, SafeFileHandle handle, string resolved, PathAccess access, out PathRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(handle);

        refusal = ConfirmHandle([root], Foundations(root), handle, resolved, access);

        return refusal == PathRefusal.None;
    }

    private PathRefusal ConfirmHandle(string[] roots, string[] foundations, SafeFileHandle handle, string resolved, PathAccess access)
    {
        // A relative or empty path can't be matched to the handle, so it is refused as not a path.
        if (string.IsNullOrEmpty(resolved) || !Path.IsPathFullyQualified(resolved))
        {
            return PathRefusal.NotAPath;
        }

        return PathUtil.A(roots, foundations, rootDirectories, access == PathAccess.Write ? readOnlyDirectories : null, handle, resolved, out string _);
    }

    #endregion

    #region Removing

    /// <summary>
    /// Removes the file a just-created stream refers to. This is only for
    /// streams the caller created and immediately holds.
    /// </summary>
    public static bool RemoveRefusedNew(FileStream created)
    {
        ArgumentNullException.ThrowIfNull(created);

        return global::A.C.A(created);
    }

    /// <summary>
    /// Removes the file or directory <paramref name="resolved"/>, checking it
    /// against <paramref name="root"/> and the policy's roots. On failure
    /// <paramref name="refusal"/> says why. Never throws.
    /// </summary>
    /// <remarks>
    /// An <paramref name="evenReadOnly"/> removal deliberately enters a read-only
    /// root.
    /// </remarks>
    public bool TryRemoveEntryUnder(string root, string resolved, out PathRefusal refusal, bool evenReadOnly = false)
    {
        string[] roots = [root];
        string[] foundations = Foundations(root);

        // The comparison form is worked out from the requested path, so a device-prefixed path
        // still compares with the roots inside the callback.
        refusal = string.IsNullOrEmpty(resolved) || !Path.IsPathFullyQualified(resolved)
            ? PathRefusal.NotAPath
            : global::A.C.A(resolved, r => PathUtil.A(roots, foundations, rootDirectories, readOnlyDirectories, ComparisonForm(resolved), r), evenReadOnly);

        return refusal == PathRefusal.None;
    }

    #endregion

    #region Creating directories

    /// <summary>
    /// <see cref="Directory.CreateDirectory(string)"/> on
    /// <paramref name="resolved"/>, refusing when <paramref name="resolved"/>
    /// or an ancestor it goes through leaves the permitted roots or lies
    /// under a read-only one.
    /// </summary>
    /// <remarks>
    /// Each missing ancestor is created and checked in turn, from the
    /// outermost down.
    /// </remarks>
    public bool TryCreateDirectoryConfirmed(string resolved, out PathRefusal refusal)
    {
        refusal = PathRefusal.None;

        if (!IsRestricted)
        {
            Directory.CreateDirectory(resolved);

            return true;
        }

        refusal = CreateChecked(rootDirectories, rootDirectories, resolved);

        return refusal == PathRefusal.None;
    }

    /// <summary>
    /// <see cref="TryCreateDirectoryConfirmed"/>, within
    /// <paramref name="root"/>.
    /// </summary>
    public bool TryCreateDirectoryConfirmedUnder(string root, string resolved, out PathRefusal refusal)
    {
        refusal = CreateChecked([root], Foundations(root), resolved);

        return refusal == PathRefusal.None;
    }

    private PathRefusal CreateChecked(string[] roots, string[] foundations, string resolved)
    {
        if (string.IsNullOrEmpty(resolved) || !Path.IsPathFullyQualified(resolved))
        {
            return PathRefusal.NotAPath;
        }

        // Windows normalizes the name the same way before creating it.
        if (OperatingSystem.IsWindows())
        {
            // Compares the same text Windows will create, so trailing dots or spaces can't make
            // the checked and the created directory differ.
            resolved = Path.GetFullPath(resolved);
        }

        // A purely textual check first, so an obviously outside path is refused before anything
        // touches the disk.
        PathRefusal lexical = PathUtil.A(roots, rootDirectories, readOnlyDirectories, resolved);

        if (lexical != PathRefusal.None)
        {
            return lexical;
        }

        Stack<string> missing = new Stack<string>();

        // Walks up to the nearest existing ancestor, pushing each missing level, so the pops below
        // run outermost first. For a/b/c where only a exists, c and then b are pushed, and b is
        // created before c.
        for (string directory = Path.TrimEndingDirectorySeparator(resolved); !Directory.Exists(directory); directory = Path.GetDirectoryName(directory))
        {
            if (string.IsNullOrEmpty(directory))
            {
                // Reached only when not even the volume root exists.
                throw new DirectoryNotFoundException(ml.pu.CH() + resolved + ml.pu.Ch());
            }

            missing.Push(directory);
        }

        bool created = false;

        while (missing.Count > 0)
        {
            string directory = missing.Pop();
            string text = ComparisonForm(directory);

            // Each level is checked right after it is created, so a level that resolves outside
            // the roots is caught before the next is made inside it. created records whether this
            // call made the last level.
            PathRefusal refusal = global::A.C.A(directory, r => CheckCreatedComponent(roots, foundations, text, r), out created);

            if (refusal != PathRefusal.None)
            {
                return refusal;
            }
        }

        if (!created)
        {
            // Nothing new was made, because the last level already existed or another process made
            // it, so the finished path gets a full check instead.
            return PathUtil.A(roots, foundations, rootDirectories, readOnlyDirectories, resolved, false);
        }

        return PathRefusal.None;
    }

    private PathRefusal CheckCreatedComponent(string[] roots, string[] foundations, string component, string created)
    {
        // A level above the confinement root is not checked against it: levels outside every root
        // pass, and those under a policy root are checked against the policy's roots.
        if (!PathUtil.A(roots, component, true))
        {
            if (!PathUtil.A(rootDirectories, component, true))
            {
                return PathRefusal.None;
            }

            return PathUtil.A(rootDirectories, rootDirectories, rootDirectories, readOnlyDirectories, component, created);
        }

        return PathUtil.A(roots, foundations, rootDirectories, readOnlyDirectories, component, created);
    }

    private static string ComparisonForm(string path)
    {
        return WithoutDevicePrefix(path);
    }
    #endregion

    #region Opening files

    /// <summary>
    /// Opens the file at <paramref name="resolved"/> as
    /// <c>new FileStream(resolved, mode, access, share, bufferSize, options)</c>
    /// would, then refuses it—disposing the stream so nothing leaks—and returns
    /// <see langword="false"/> if the opened file isn't verifiably within the
    /// policy. A file this call created is removed again on refusal, and an
    /// existing file isn't truncated before it's confirmed.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="mode"/> isn't one of <see cref="FileMode.Open"/>,
    /// <see cref="FileMode.Create"/> or <see cref="FileMode.CreateNew"/>.
    /// </exception>
    public bool TryOpenConfirmed(string resolved, FileMode mode, FileAccess access, FileShare share, out FileStream stream, out PathRefusal refusal, int bufferSize = 4096, FileOptions options = FileOptions.None)
    {
        // Truncate, OpenOrCreate and Append are refused before any file is touched.
        if (mode is not (FileMode.CreateNew or FileMode.Create or FileMode.Open))
        {
            throw new ArgumentOutOfRangeException(nameof(mode), mode, $"{nameof(TryOpenConfirmed)} opens files to be read and possibly written; modes which delete or truncate whatever they find aren't supported, since a file isn't identified until its handle's attributes are taken—removal under {nameof(OpenChecked)} would act on a handle that could have since been taken by any other process.");
        }

        refusal = PathRefusal.None;

        if (!IsRestricted)
        {
            stream = new FileStream(resolved, mode, access, share, bufferSize, options);

            return true;
        }

        return OpenChecked(rootDirectories, rootDirectories, resolved, mode, access, share, out stream, out refusal, bufferSize, options);
    }

    /// <summary>
    /// <see cref="TryOpenConfirmed"/>, within <paramref name="root"/>—
    /// what a confinement such as <see cref="PathPolicy.TryResolveUnder(string, string, PathAccess, out string, out PathRefusal)"/>
    /// permits.
    /// </summary>
    public bool TryOpenConfirmedUnder(string root, string resolved, FileMode mode, FileAccess access, FileShare share, out FileStream stream, out PathRefusal refusal, int bufferSize = 4096, FileOptions options = FileOptions.None)
    {
        if (mode is not (FileMode.CreateNew or FileMode.Create or FileMode.Open))
        {
            throw new ArgumentOutOfRangeException(nameof(mode), mode, $"{nameof(TryOpenConfirmed)} opens files to be read and possibly written; modes which delete or truncate whatever they find aren't supported, since a file isn't identified until its handle's attributes are taken—removal under {nameof(OpenChecked)} would act on a handle that could have since been taken by any other process.");
        }

        return OpenChecked([root], Foundations(root), resolved, mode, access, share, out stream, out refusal, bufferSize, options);
    }

    /// <summary>
    /// Opens the file and confirms the open handle. When the check comes back
    /// refused, a file this open has just created is removed again rather than
    /// left behind; a file that existed before is only closed.
    /// </summary>
    private bool OpenChecked(string[] roots, string[] foundations, string resolved, FileMode mode, FileAccess access, FileShare share, out FileStream stream, out PathRefusal refusal, int bufferSize, FileOptions options)
    {
        refusal = PathRefusal.None;
        stream = null;

        FileStream opened = null;
        // Decides whether a refusal deletes the file or only closes it, so an existing file the
        // caller didn't make is never removed.
        bool createdHere = false; // whether this call is the one that created the file

        if (mode == FileMode.Create)
        {
            // Open first so an existing file isn't truncated before it's
            // confirmed; create it only when nothing is there, and try again
            // if another process created it in between.
            int attempt = 0;

            // At most three passes: the catch filter allows retries only while attempt is below 2,
            // and on the third failure the IOException propagates.
            while (opened is null)
            {
                try
                {
                    opened = new FileStream(resolved, FileMode.Open, access, share, bufferSize, options);
                }
                catch (FileNotFoundException)
                {
                    try
                    {
                        opened = new FileStream(resolved, FileMode.CreateNew, access, share, bufferSize, options);
                        createdHere = true;
                    }
                    catch (IOException) when (attempt < 2 && File.Exists(resolved))
                    {
                        // Lost the creation to another process since the Open
                        // above failed; the next Open reports on what's there now.
                    }
                }

                attempt++;
            }
        }
        else
        {
            opened = new FileStream(resolved, mode, access, share, bufferSize, options);
            // With CreateNew a successful open always means this call made the file.
            createdHere = mode == FileMode.CreateNew;
        }

        // The stream's own handle is what gets checked. On any failure the
        // stream is never handed to the caller.
        try
        {
            // Checks the opened handle rather than the path, so a link swapped in after resolving
            // is judged by what was actually opened.
            refusal = ConfirmHandle(roots, foundations, opened.SafeFileHandle, resolved, access == FileAccess.Read ? PathAccess.Read : PathAccess.Write);

            if (refusal != PathRefusal.None)
            {
                if (createdHere)
                {
                    RemoveRefusedNew(opened);
                }
                else
                {
                    opened.Dispose();
                }

                return false;
            }

            // Truncation last: an existing file is only cut short once it's
            // been confirmed.
            if (mode == FileMode.Create && !createdHere)
            {
                // A file that existed before is truncated only after confirmation, which gives
                // Create its usual result without touching a refused file.
                opened.SetLength(0);
            }
        }
        catch
        {
            // Covers exceptions from the check or the truncation, so the handle never leaks.
            opened.Dispose();
            throw;
        }

        stream = opened;

        return true;
    }

    /// <summary>
    /// <see cref="TryOpenConfirmed"/>, throwing on refusal the way
    /// <see cref="Resolve"/> does—for code that isn't script, and so has no
    /// message handling of its own to report a refusal through.
    /// </summary>
    /// <exception cref="PathRefusedException">
    /// <paramref name="resolved"/> isn't verifiably within this policy.
    /// </exception>
    public FileStream OpenConfirmed(string resolved, FileMode mode, FileAccess access, FileShare share, int bufferSize = 4096, FileOptions options = FileOptions.None)
    {
        if (!TryOpenConfirmed(resolved, mode, access, share, out FileStream stream, out PathRefusal refusal, bufferSize, options))
        {
            throw new PathRefusedException(refusal, resolved);
        }

        return stream;
    }

    /// <summary>
    /// The UTF-8 lines of a file, opened with the same confirmation as
    /// <see cref="OpenConfirmed"/> and closed no matter how far enumeration
    /// gets. The file is opened once here, so a refusal surfaces right away;
    /// enumerating again opens it again.
    /// </summary>
    public IEnumerable<string> ReadLinesConfirmed(string resolved)
    {
        // Opening here, not lazily, makes a refusal throw at the call instead of on the first
        // MoveNext.
        return new ConfirmedLines(this, resolved, OpenReader(resolved));
    }

    private StreamReader OpenReader(string resolved)
    {
        return new StreamReader(OpenConfirmed(resolved, FileMode.Open, FileAccess.Read, FileShare.Read, options: FileOptions.SequentialScan), Encoding.UTF8);
    }
    #endregion

    /// <summary>
    /// The foundations a path under <paramref name="directory"/> is checked
    /// against: <paramref name="directory"/> itself, joined by the policy's
    /// roots when restricted unless it already lies under one of them.
    /// </summary>
    private string[] Foundations(string directory)
    {
        if (!IsRestricted)
        {
            return [directory];
        }

        // When the directory already lies under a policy root the roots alone suffice; otherwise
        // the directory is added in front of them.
        if (string.IsNullOrEmpty(directory) || !PathUtil.A(rootDirectories, WithoutDevicePrefix(directory), false))
        {
            return [directory, .. rootDirectories];
        }

        return rootDirectories;
    }

    /// <summary>
    /// <paramref name="path"/> with a Windows device prefix taken off where
    /// it names a drive or a UNC share, so it compares with the roots.
    /// </summary>
    private static string WithoutDevicePrefix(string path)
    {
        // Windows only; any other path is returned as it is.
        if (!OperatingSystem.IsWindows() || !path.StartsWith(ml.pu.bv(), StringComparison.Ordinal))
        {
            return path;
        }

        if (path.StartsWith(ml.pu.bV(), StringComparison.OrdinalIgnoreCase))
        {
            // Skips the eight characters of the UNC device prefix and puts the plain UNC lead in
            // front.
            return ml.pu.BQ() + path.Substring(8);
        }

        // Keeps other device forms unchanged; only a drive letter at index 4 followed by a colon
        // is stripped.
        if (path.Length <= 5 || path[5] != ':')
        {
            return path;
        }

        return path.Substring(4);
    }

    private static bool TryGetFullPath(string baseDirectory, string path, out string resolved, out PathRefusal refusal)
    {
        resolved = null;
        refusal = PathRefusal.NotAPath;

        // A path with an embedded NUL is refused up front instead of being left to the path APIs.
        if (path == null || path.Contains('\0'))
        {
            return false;
        }

        try
        {
            resolved = Path.GetFullPath(Path.Combine(baseDirectory ?? ml.pu.u(), path));
        }
        catch (Exception e) when (e is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return false;
        }

        refusal = PathRefusal.None;

        return true;
    }

    /// <summary>
    /// The roots of this policy that hold <paramref name="directory"/>, by
    /// text or by what either side finally resolves to. Empty when
    /// <paramref name="directory"/> isn't a fully qualified path.
    /// </summary>
    public IReadOnlyList<PathRoot> RootsHolding(string directory)
    {
        if (string.IsNullOrEmpty(directory) || !Path.IsPathFullyQualified(directory))
        {
            return Array.Empty<PathRoot>();
        }

        string full;

        try
        {
            full = Path.GetFullPath(directory);
        }
        catch (Exception e) when (e is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return Array.Empty<PathRoot>();
        }

        // When the final target can't be worked out, only the textual match below is used.
        string finalFull = global::A.C.A(full, out string final, out bool _, out string[] _) ? final : null;
        List<PathRoot> holding = new List<PathRoot>();

        foreach (PathRoot root in Roots)
        {
            bool holds = PathUtil.IsUnderRootText(root.Directory, full);

            // Tries the resolved form only when the textual match failed, so a root reached
            // through a link is still reported.
            if (!holds && finalFull != null && global::A.C.A(root.Directory, out string finalRoot, out bool _, out string[] _))
            {
                holds = PathUtil.IsUnderRootText(finalRoot, finalFull);
            }

            if (holds)
            {
                holding.Add(root);
            }
        }

        return holding;
    }

    public override string ToString()
    {
        if (!IsRestricted)
        {
            return ml.pu.CJ();
        }

        return ml.pu.Cj() + string.Join(ml.pu.CK(), Roots) + ml.pu.BP();
    }

    private sealed class ConfirmedLines : IEnumerable<string>
    {
        private readonly PathPolicy policy;
        private readonly string path;
        private StreamReader reader;

        public ConfirmedLines(PathPolicy policy, string path, StreamReader reader)
        {
            this.policy = policy;
            this.path = path;
            this.reader = reader;
        }

        public IEnumerator<string> GetEnumerator()
        {
            // The first enumeration takes the reader opened up front, and each later one opens,
            // and so confirms, the file again. Exchange keeps two enumerators from sharing one
            // reader.
            return ReadLines(Interlocked.Exchange(ref reader, null) ?? policy.OpenReader(path));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static IEnumerator<string> ReadLines(StreamReader reader)
        {
            // Disposing the enumerator, even partway through, closes the reader.
            using (reader)
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }
    }
}
