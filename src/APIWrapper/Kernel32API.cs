using System;
using System.Runtime.InteropServices;

namespace CommonUtils.APIWrapper
{
    public class Kernel32API
    {
        /// <summary>
        /// Returns the HRESULT. On success path is a CoTaskMem string that the caller frees.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid folderId, uint flags, IntPtr token, out IntPtr path);
    }
}
