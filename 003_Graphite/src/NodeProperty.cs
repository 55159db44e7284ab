using System;
using System.Xml.Serialization;

namespace Graphite
{
    /// <summary>
    /// A named value of a node. Basis properties are the ones clustering compares.
    /// </summary>
    [Serializable]
    public class NodeProperty : ICloneable
    {
        [XmlAttribute]
        public string PropertyName { get; set; }

        [XmlAttribute]
        public double PropertyValue { get; set; }

        [XmlAttribute]
        public bool IsBasis { get; set; }

        public NodeProperty()
        {
        }

        public NodeProperty(string name, double value, bool isBasis)
        {
            PropertyName = name;
            PropertyValue = value;
            IsBasis = isBasis;
        }

        public object Clone()
        {
            return new NodeProperty(PropertyName, PropertyValue, IsBasis);
        }
    }
}
