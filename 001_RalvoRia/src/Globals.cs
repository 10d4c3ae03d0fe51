namespace RalvoRia
{
    /// <summary>
    /// Values shared by the views.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The kinds of heap block, in the order of Mem.MemBlock.MemType, so that (int)Free
        /// compares with a block's type.
        /// </summary>
        public enum PoolType { Free, Alloc, Reloc, Cached };
    }
}
