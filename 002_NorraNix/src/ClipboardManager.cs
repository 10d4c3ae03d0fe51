/*
 * Holds a single clipboard entry as a kind tag plus an untyped payload; each SetData call replaces
 * both, and Reset returns to None with no data.
 */
using Telerik.Windows.Controls;

namespace NorraNix
{
    public class ClipboardManager
    {
        public enum ClipboardDataType
        {
            None,
            Instruction,
            TestThread,
            Test
        }

        public ClipboardManager()
        {
            Reset();
        }

        public void Reset()
        {
            DataType = ClipboardDataType.None;
            Data = null;
        }

        /// <summary>
        /// Writes kind and payload together so the tag matches the object it describes; nothing
        /// checks that the object's type fits the tag.
        /// </summary>
        public void SetData(ClipboardDataType dataType, object data)
        {
            DataType = dataType;
            Data = data;
        }

        public ClipboardDataType DataType { get;  set; }
        public object Data { get;  set; }
    }
}
