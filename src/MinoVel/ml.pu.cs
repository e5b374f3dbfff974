namespace MinoVel
{
    [System.Flags]
    internal enum RuntimePlatform
    {
        Windows = 1,
        Linux = 2,
        OSX = 4,
        FreeBSD = 8,
    }

    internal static class RuntimePlatformUtil
    {
        public static RuntimePlatform Current
        {
            get
            {
                return current;
            }
        }
        private static RuntimePlatform DetectPlatform()
        {
            // Each matching check adds its bit, so the result is zero when none match and can hold
            // several bits.
            int flags = 0;

            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                flags |= (int)RuntimePlatform.Windows;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                flags |= (int)RuntimePlatform.Linux;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
            {
                flags |= (int)RuntimePlatform.OSX;
            }
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.FreeBSD))
            {
                flags |= (int)RuntimePlatform.FreeBSD;
            }
            return (RuntimePlatform)flags;
        }

        /// <summary>
        /// Detected once, when the type is first initialized; Current returns this cached value
        /// afterwards.
        /// </summary>
        private static readonly RuntimePlatform current = DetectPlatform();
    }
}
