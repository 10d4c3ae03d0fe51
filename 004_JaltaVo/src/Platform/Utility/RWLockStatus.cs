/*
 * Three lock states: unlocked, read-locked and write-locked.
 */
namespace Platform.Utility
{
    public enum RWLockStatus
    {
        /// <summary>
        /// Value 0, so a default or uninitialized RWLockStatus reads as UNLOCKED.
        /// </summary>
        UNLOCKED,
        READ_LOCK,
        WRITE_LOCK
    };
}
