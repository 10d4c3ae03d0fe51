using System.Runtime.InteropServices;

namespace XTFileIndexer
{
    /// <summary>
    /// The native file location object that CFileLocation wraps; only its address is used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IFileLocation
    {
    }

    /// <summary>
    /// The native binary file information object that CFileInfoBinary wraps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IFileInfoBinary
    {
    }

    /// <summary>
    /// The native binary file list object that CFileListBinary wraps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IFileListBinary
    {
    }

    public partial class CFileLocation
    {
        /// <summary>
        /// Releases the native object, allocated on the process heap, and clears the pointer.
        /// </summary>
        protected unsafe virtual void Dispose(bool disposing)
        {
            if (m_pObject != null)
            {
                Marshal.FreeHGlobal((System.IntPtr)m_pObject);
                m_pObject = null;
            }
        }
    }

    public partial class CFileInfoBinary
    {
        /// <summary>
        /// Releases the native object, allocated on the process heap, and clears the pointer.
        /// </summary>
        protected unsafe virtual void Dispose(bool disposing)
        {
            if (m_pObject != null)
            {
                Marshal.FreeHGlobal((System.IntPtr)m_pObject);
                m_pObject = null;
            }
        }
    }

    public partial class CFileListBinary
    {
        /// <summary>
        /// Releases the native object, allocated on the process heap, and clears the pointer.
        /// </summary>
        protected unsafe virtual void Dispose(bool disposing)
        {
            if (m_pObject != null)
            {
                Marshal.FreeHGlobal((System.IntPtr)m_pObject);
                m_pObject = null;
            }
        }
    }
}
