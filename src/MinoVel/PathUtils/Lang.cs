/*
 * Supplies fixed English message fragments that PathRoot joins around the rejected directory and
 * any exception text when it refuses a path.
 */
namespace MinoVel.PathUtils;
public class Lang
{
    public static string invalidPathFormat => "Invalid path format: ";
    public static string requireLocalDriveAbsolutePath => ". A local absolute directory path is required.";
    public static string uncNotSupported => "Device paths are not supported: ";
    public static string notSupportedDevicePath => ". Use an ordinary local directory instead.";
    public static string normalizeFailed => ". Normalizing it failed: ";
    public static string exceedCaps => " (it may exceed the system's limits).";
    /// <summary>
    /// Appended by ToString only for read-only roots.
    /// </summary>
    public static string readOnlyRootSemantics => " (read-only)";
}
