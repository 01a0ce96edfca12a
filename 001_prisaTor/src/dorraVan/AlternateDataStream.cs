using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace dorraVan
{
    /// <summary>
    /// NTFS alternate data streams, named "file:stream", through kernel32.
    /// </summary>
    internal static class AlternateDataStream
    {
        private const int InvalidFileAttributes = -1;

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string name, FileAccess access, FileShare share, IntPtr security, FileMode mode, FileAttributes attributes, IntPtr template);

        [DllImport("kernel32.dll", EntryPoint = "GetFileAttributesW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetFileAttributes(string name);

        [DllImport("kernel32.dll", EntryPoint = "DeleteFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeleteFile(string name);

        /// <summary>
        /// A stream name is not empty and holds no character that a file name may not hold, ':' included.
        /// </summary>
        internal static bool ValidateStreamName(string streamName)
        {
            return !string.IsNullOrEmpty(streamName) && streamName.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { ':' }).ToArray()) < 0;
        }

        internal static string BuildStreamPath(string filePath, string streamName)
        {
            return string.IsNullOrEmpty(filePath) ? null : filePath + ":" + streamName;
        }

        internal static bool FileExists(string path)
        {
            return GetFileAttributes(path) != InvalidFileAttributes;
        }

        /// <summary>
        /// Deletes the file or stream; false when that fails.
        /// </summary>
        internal static bool SafeDeleteFile(string path)
        {
            return DeleteFile(path);
        }
    }
}
