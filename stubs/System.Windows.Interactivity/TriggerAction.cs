// Small working replacement of the Blend SDK's System.Windows.Interactivity (TriggerAction<T>),
// written for the members this program calls. Nothing in the program attaches a trigger action
// (CloseWindowAction is declared but used by no XAML), so only the base that such an action
// derives from is here.

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An action that does its work in <see cref="Invoke"/>, given the parameter of whatever
    /// fired it (for an event, its event args).
    /// </summary>
    public abstract class TriggerAction<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// Does the action.
        /// </summary>
        protected abstract void Invoke(object parameter);
    }
}
