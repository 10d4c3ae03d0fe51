/*
 * Three partial classes each hold one raw native interface pointer and use the standard dispose
 * pattern through a Dispose(bool) overload.
 */
using System;

namespace XTFileIndexer
{
    public partial class CFileLocation : IDisposable
    {
        /// <summary>
        /// Holds null from the constructor until assigned.
        /// </summary>
        unsafe public IFileLocation* m_pObject;
        unsafe public CFileLocation()
        {
            m_pObject = null;
        }
        public void Dispose()
        {
            Dispose(true);
            // Called after Dispose(true), so the runtime does not also finalize an object already
            // disposed.
            System.GC.SuppressFinalize(this);
        }
    };
    public partial class CFileInfoBinary : IDisposable
    {
        unsafe public IFileInfoBinary* m_pObject;
        unsafe public CFileInfoBinary()
        {
            m_pObject = null;
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    };
    public partial class CFileListBinary : IDisposable
    {
        /// <summary>
        /// Private, unlike the other two pointers, so only this class's members can reach it.
        /// </summary>
        unsafe IFileListBinary* m_pObject;
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    };
}
