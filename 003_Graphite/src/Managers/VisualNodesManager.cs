using System.Windows;
using System.Windows.Controls;

namespace Graphite.Managers
{
    /// <summary>
    /// Holds no state and does nothing when constructed.
    /// </summary>
    public class VisualNodesManager
    {
        public VisualNodesManager()
        {
        }
    }
}
