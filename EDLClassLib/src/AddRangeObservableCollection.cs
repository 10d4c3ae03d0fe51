using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace EDLClassLib
{
  /// <summary>
  /// ObservableCollection that can hold back its change events while many items go in: while
  /// SuppressOnCollectionChanged is set nothing is raised, and clearing it raises one Reset.
  /// </summary>
  public class AddRangeObservableCollection<T> : ObservableCollection<T>
  {
    private bool suppressOnCollectionChanged;

    public bool SuppressOnCollectionChanged
    {
      get { return suppressOnCollectionChanged; }
      set
      {
        suppressOnCollectionChanged = value;
        if (!value)
        {
          OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
      }
    }

    /// <summary>
    /// Adds every item with one Reset at the end instead of one event each.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
      SuppressOnCollectionChanged = true;
      foreach (T item in items)
      {
        Add(item);
      }
      SuppressOnCollectionChanged = false;
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      if (!suppressOnCollectionChanged)
      {
        base.OnCollectionChanged(e);
      }
    }
  }
}
