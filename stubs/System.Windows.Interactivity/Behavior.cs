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
        private readonly Type associatedType;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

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

        /// <summary>
        /// Called when the behaviour is about to be detached from its element.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        internal void Attach(DependencyObject element)
        {
            if (!associatedType.IsInstanceOfType(element))
            {
                throw new InvalidOperationException(string.Format(
                    "{0} can only be attached to a {1}, not to a {2}.",
                    GetType().Name, associatedType.Name, element.GetType().Name));
            }
            AttachedTo = element;
            OnAttached();
        }

        internal void Detach()
        {
            if (AttachedTo == null)
            {
                return;
            }
            OnDetaching();
            AttachedTo = null;
        }
    }

    /// <summary>
    /// A behaviour for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// Creates a behaviour that is not yet attached.
        /// </summary>
        protected Behavior() : base(typeof(T))
        {
        }

        /// <summary>
        /// The element this behaviour is attached to; null before it is attached and after it is
        /// detached.
        /// </summary>
        protected T AssociatedObject
        {
            get { return (T)AttachedTo; }
        }
    }
}
