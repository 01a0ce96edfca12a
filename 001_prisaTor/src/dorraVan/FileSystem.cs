using System;
using System.IO;
using System.Text;
using Microsoft.Win32.SafeHandles;
using WrapperAdapterDeSerializer = prisaTor.Serialization.WrapperAdapterDeSerializer;

namespace dorraVan
{
    /// <summary>
    /// Static helpers that check for, create and delete a named alternate data stream on a file or
    /// directory.
    /// </summary>
    public abstract class FileSystem
    {
        public static bool AlternateDataStreamExists(FileSystemInfo file, string sStreamName, out string sStreamPath)
        {
            if (file == null)
            {
                throw new ArgumentNullException(WrapperAdapterDeSerializer.VisitAuthentication(14256));
            }

            // The stream name is validated before any path is built, so a bad name fails with
            // ArgumentException rather than a malformed path.
            if (!AlternateDataStream.ValidateStreamName(sStreamName))
            {
                throw new ArgumentException(WrapperAdapterDeSerializer.VisitAuthentication(14272));
            }

            sStreamPath = AlternateDataStream.BuildStreamPath(file.FullName, sStreamName);

            if (string.IsNullOrEmpty(sStreamPath))
            {
                throw new ArgumentException(WrapperAdapterDeSerializer.VisitAuthentication(14294));
            }

            // Reports whether the built stream path exists, and hands that path back through the
            // out parameter for the caller to reuse.
            return AlternateDataStream.FileExists(sStreamPath);
        }

        public static bool DeleteAlternateDataStream(FileSystemInfo file, string sStreamName)
        {
            string sStreamPath = "";
            // Deleting a stream that is not there is treated as a caller error and throws instead
            // of returning false.
            if (!AlternateDataStreamExists(file, sStreamName, out sStreamPath))
            {
                throw new ArgumentException(WrapperAdapterDeSerializer.VisitAuthentication(14324));
            }

            bool result = AlternateDataStream.SafeDeleteFile(sStreamPath);
            return result;
        }

        public static SafeFileHandle CreateAlternateDataStream(FileSystemInfo file, string sStreamName)
        {
            string sStreamPath = "";
            // Returns null when the stream already exists, so existing content is never
            // overwritten.
            if (AlternateDataStreamExists(file, sStreamName, out sStreamPath))
            {
                return null;
            }

            SafeFileHandle fileHandle = AlternateDataStream.CreateFile(
                string.Concat(file.FullName, WrapperAdapterDeSerializer.VisitAuthentication(14204), sStreamName),
                FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.OpenOrCreate, FileAttributes.Normal, IntPtr.Zero);

            SafeFileHandle result = null;
            // The using block disposes the handle that wrote the preset lines, so the stream is
            // opened again below and the caller gets an open handle, which it disposes.
            using (fileHandle)
            {
                // Disposing the writer flushes the two preset lines as UTF-8 before the handle is
                // released.
                using (StreamWriter streamWriter = new StreamWriter(new FileStream(fileHandle, FileAccess.ReadWrite), Encoding.UTF8))
                {
                    streamWriter.WriteLine(WrapperAdapterDeSerializer.VisitAuthentication(14340));
                    streamWriter.WriteLine(WrapperAdapterDeSerializer.VisitAuthentication(14372));
                }
            }
            result = AlternateDataStream.CreateFile(
                string.Concat(file.FullName, WrapperAdapterDeSerializer.VisitAuthentication(14204), sStreamName),
                FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.Open, FileAttributes.Normal, IntPtr.Zero);
            return result;
        }
    }
}
