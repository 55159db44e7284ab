using System.Windows.Media;

namespace Graphite
{
    /// <summary>
    /// A node icon drawn as a dot: NodeIconBase with the dot's size and colour, and with the
    /// selection that VisualNode sets as Selected shown through IsSelected.
    /// </summary>
    public class NodeBase : NodeIconBase
    {
        public override bool Selected
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        public virtual bool IsSelected { get; set; }

        public virtual double DotRadius { get; set; }

        public virtual Color DotColor { get; set; }
    }
}
