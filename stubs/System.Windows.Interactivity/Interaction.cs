// Small working replacement of the Blend SDK's System.Windows.Interactivity (Interaction),
// written for the members this program calls.

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached, read-only <c>Behaviors</c> collection of an element. XAML fills it
    /// through <see cref="GetBehaviors"/> (<c>&lt;i:Interaction.Behaviors&gt;</c>); each behaviour
    /// added to it is attached to that element.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that XAML does not read the
        // dependency property (null until first asked for) but calls GetBehaviors, which creates
        // the collection.
        private static readonly DependencyProperty BehaviorsStoreProperty =
            DependencyProperty.RegisterAttached(
                "BehaviorsStore", typeof(BehaviorCollection), typeof(Interaction),
                new PropertyMetadata(null));

        /// <summary>
        /// Returns the behaviours of <paramref name="obj"/>, creating the collection on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsStoreProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsStoreProperty, behaviors);
            }
            return behaviors;
        }
    }
}
