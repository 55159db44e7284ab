// Small working replacement of the Blend SDK's System.Windows.Interactivity (Behavior,
// Behavior<T>), written for the members this program calls.

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behaviour that can be put in <see cref="Interaction.GetBehaviors"/>. Derive from
    /// <see cref="Behavior{T}"/>.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        /// <summary>
        /// The element this behaviour is attached to, or null.
        /// </summary>
        internal DependencyObject AttachedTo { get; private set; }

        /// <summary>
        /// Called after the behaviour has been attached to an element.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        internal void Attach(DependencyObject element)
        {
            AttachedTo = element;
            OnAttached();
        }
    }

    /// <summary>
    /// A behaviour for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element this behaviour is attached to; null before it is attached.
        /// </summary>
        protected T AssociatedObject
        {
            get { return (T)AttachedTo; }
        }
    }
}
