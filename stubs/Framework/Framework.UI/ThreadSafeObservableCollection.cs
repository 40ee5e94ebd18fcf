// Stand-in for the framework's observable collection that several threads may edit (outside code).
using System.Collections.ObjectModel;

namespace Framework.UI
{
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object m_Lock = new object();

        protected override void InsertItem(int index, T item)
        {
            lock (m_Lock) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (m_Lock) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (m_Lock) base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            lock (m_Lock) base.ClearItems();
        }
    }
}
