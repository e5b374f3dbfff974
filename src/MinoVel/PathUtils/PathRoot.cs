/*
 * Validates a directory string once, in the constructor, and keeps it as an immutable root: fully
 * qualified, free of device prefixes, normalized, without a trailing separator, plus a read-only
 * flag. Rejections are ArgumentException messages built from Lang fragments.
 */
namespace MinoVel.PathUtils;

using System.IO;
using System.Security;

/// <summary>
/// 表示一个经过规范化校验的本地绝对目录根，作为权限范围与回收站锚点的显式基准。
/// </summary>
public sealed class PathRoot
{
    private readonly string _directory;
    private readonly bool _readOnly;

    /// <summary>
    /// 校验目录为本地驱动绝对路径并完整化，拒绝设备命名空间。
    /// </summary>
    /// <param name="directory">用作根的本地绝对目录，可带末尾分隔符。</param>
    /// <param name="isReadOnly">是否只读。</param>
    public PathRoot(string directory, bool isReadOnly = false)
    {
        // A relative or drive-relative path such as C:foo fails here, before any normalization is
        // tried.
        if (string.IsNullOrWhiteSpace(directory) || directory.Contains('\0') || !Path.IsPathFullyQualified(directory))
        {
            throw new ArgumentException(Lang.invalidPathFormat + directory + Lang.requireLocalDriveAbsolutePath,
                nameof(directory));
        }
        // Device prefixes such as \\?\ pass the qualification check, so they are filtered
        // separately.
        if (IsDevicePath(directory))
        {
            throw new ArgumentException(Lang.uncNotSupported + directory + Lang.notSupportedDevicePath,
                nameof(directory));
        }
        string full;
        try
        {
            // Resolves . and .. segments; only the three listed exception types are rewrapped, and
            // others propagate.
            full = Path.GetFullPath(directory);
        }
        catch (Exception e) when (e is NotSupportedException or PathTooLongException or SecurityException)
        {
            throw new ArgumentException(
                $"{Lang.invalidPathFormat}{directory}{Lang.normalizeFailed}{e.Message}{Lang.exceedCaps}", nameof(directory), e);
        }
        // Example: C:\Data\..\Logs\ normalizes to C:\Logs\ and is trimmed to C:\Logs, while a root
        // like C:\ keeps its separator.
        _directory = Path.TrimEndingDirectorySeparator(full);
        _readOnly = isReadOnly;
    }

    /// <summary>
    /// 获取规范化后的目录：完整化后去掉末尾分隔符，末尾不带斜杠以保证单次比较即可识别目录本身。
    /// </summary>
    public string Directory => _directory;

    /// <summary>
    /// 获取一个值，指示此根是否只读。
    /// </summary>
    public bool IsReadOnly => _readOnly;

    /// <summary>
    /// 判定为设备命名空间前缀：在 Windows 上 <c>\\.\</c> 与 <c>\\?\</c> 一律拒绝。
    /// </summary>
    /// <param name="directory">待判定的目录字符串。</param>
    /// <returns>是设备命名空间前缀则为 <c>true</c>。</returns>
    internal static bool IsDevicePath(string directory)
    {
        // Either slash kind matches, so //?/x is rejected just like \\?\x.
        return OperatingSystem.IsWindows()
               && directory.Length >= 4
               && directory[0] is '/' or '\\'
               && directory[1] is '/' or '\\'
               && directory[2] is '.' or '?'
               && directory[3] is '/' or '\\';
    }

    /// <summary>
    /// 返回规范化后的目录，只读根后附只读语义后缀，便于日志与错误消息辨识。
    /// </summary>
    /// <returns>规范化后的目录，只读根追加保护语义描述。</returns>
    public override string ToString()
        => IsReadOnly ? Directory + Lang.readOnlyRootSemantics : Directory;
}
