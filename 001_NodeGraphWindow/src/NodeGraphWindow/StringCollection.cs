using System.Collections.ObjectModel;

namespace NodeGraphWindow
{
    /// <summary>
    /// The StringsCollection is an ObservableCollection of strings.
    /// It is used to track the directory strings provided to the 
    /// CoverFlow control.
    /// </summary>
    public class StringCollection : ObservableCollection<string>
    { 
        /// <summary>
        /// Needs a public parameterless constructor so XAML can create it as a resource.
        /// </summary>
        public StringCollection()
        { }
    }
}
