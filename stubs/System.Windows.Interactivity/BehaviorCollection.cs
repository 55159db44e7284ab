// Small working replacement of the Blend SDK's System.Windows.Interactivity (BehaviorCollection),
// written for the members this program calls.

using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviours of one element. Adding a behaviour attaches it to that element; removing it
    /// detaches it.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, Behavior item)
        {
            CheckNew(item);
            base.InsertItem(index, item);
            item.Attach(owner);
        }

        /// <inheritdoc />
        protected override void SetItem(int index, Behavior item)
        {
            Behavior old = this[index];
            if (ReferenceEquals(old, item))
            {
                return;
            }
            CheckNew(item);
            old.Detach();
            base.SetItem(index, item);
            item.Attach(owner);
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            Behavior old = this[index];
            base.RemoveItem(index);
            old.Detach();
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            var old = new Behavior[Count];
            CopyTo(old, 0);
            base.ClearItems();
            foreach (Behavior behavior in old)
            {
                behavior.Detach();
            }
        }

        private static void CheckNew(Behavior item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item.AttachedTo != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }
        }
    }
}
