using System.Collections.Generic;
using System.ComponentModel;

namespace JaltaVo
{
    /// <summary>
    /// A group of replayed GX state, shown in the state tree as its name with its lines under it.
    /// The manager keys each group by ToString(), which is the type's full name.
    /// </summary>
    public abstract class GfxStateBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The group's heading in the state tree.
        /// </summary>
        public abstract string TVName { get; }

        /// <summary>
        /// The group's lines, "Name = value", built on every read.
        /// </summary>
        public abstract List<string> TVData { get; }

        /// <summary>
        /// Whether the group is listed.
        /// </summary>
        public abstract bool TVShow { get; }

        /// <summary>
        /// Tells the views to read a computed property again.
        /// </summary>
        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// The heading shown for a group called name.
        /// </summary>
        protected string GenName(string name)
        {
            return name;
        }
    }
}
