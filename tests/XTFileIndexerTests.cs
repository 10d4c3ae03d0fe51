using System.Runtime.InteropServices;
using XTFileIndexer;
using Xunit;

namespace Tests
{
    public class XTFileIndexerTests
    {
        [Fact]
        public unsafe void DisposeReleasesTheNativeObjectOnce()
        {
            CFileLocation location = new CFileLocation();
            location.m_pObject = (IFileLocation*)Marshal.AllocHGlobal(16);
            location.Dispose();
            Assert.True(location.m_pObject == null);
            location.Dispose();
            Assert.True(location.m_pObject == null);
        }
    }
}
