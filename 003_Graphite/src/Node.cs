/*
 * Holds one graph node as XML-serializable data: identity, label, type, layout position,
 * presentation flags, properties and child nodes. The parent is kept twice, as a live ParentNode
 * reference and as the serialized ParentID string, and the ParentNode setter copies the parent's
 * ID across. The colour is stored as three byte attributes plus a CustomColor flag, and the Color
 * property converts between that form and a WPF Color.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Xml;

namespace Graphite {
  [Serializable]
  public sealed class Node : ICloneable {

    [XmlAttribute]
    public string ID { get; set; }

    [XmlAttribute]
    public string Resource { get; set; }

    [XmlAttribute]
    public NodeType Type { get; set; }

    [XmlAttribute]
    public string Label { get; set; }

    [XmlAttribute]
    public string ParentID { get; set; }

    [XmlAttribute]
    public int Order { get; set; }

    [XmlAttribute]
    public byte R { get; set; }

    [XmlAttribute]
    public byte G { get; set; }

    [XmlAttribute]
    public byte B { get; set; }

    /// <summary>
    /// Excluded from XML, so a reloaded node has no angle (null).
    /// </summary>
    [XmlIgnore]
    public double? Angle { get; set; }

    [XmlAttribute]
    public double X { get; set; }

    [XmlAttribute]
    public double Y { get; set; }

    [XmlAttribute]
    public bool Holded { get; set; }

    [XmlAttribute]
    public bool PresentContent { get; set; }

    [XmlAttribute]
    public bool PresentGroup { get; set; }

    [XmlAttribute]
    public bool StartSlide { get; set; }

    [XmlAttribute]
    public string Description { get; set; }

    [XmlAttribute]
    public string PresentMedia { get; set; }

    [XmlArray]
    public NodeProperty[] Properties { get; set; }

    [XmlIgnore]
    private Node _ParentNode { get; set; }

    [XmlAttribute]
    public bool CustomColor { get; set; }

    [XmlAttribute]
    public bool IsExpanded { get; set; }

    [XmlAttribute]
    public bool IsPinned { get; set; }

    [XmlAttribute]
    public bool IsVisible { get; set; }

    [XmlAttribute]
    public bool IsChildSelected { get; set; }

    [XmlAttribute]
    public int PresentationOrder { get; set; }

    [XmlAttribute]
    public double RepulsionKoeff { get; set; }

    [XmlIgnore]
    public Node ParentNode {
      get { return _ParentNode; }
      set {
        _ParentNode = value;
        // Assigning null leaves ParentID as it was, which is why ResetParent clears ParentID
        // itself.
        if (value != null)
          ParentID = value.ID;
      }
    }

    /// <summary>
    /// Internal, so XmlSerializer (which handles only public members) does not write it.
    /// </summary>
    internal Graph Graph { get; set; }

    [XmlIgnore]
    public Color Color {
      get {
        // Without the flag the stored bytes are ignored and the node reports Transparent.
        if (CustomColor)
          return Color.FromRgb(R, G, B);
        else 
          return Colors.Transparent;
      } 
      set {
        // Any assignment, even white, marks the colour as custom.
        CustomColor = true;
        R = value.R;
        G = value.G;
        B = value.B;
      }
    }

    public static Node Empty {
      get {
        // Builds a fresh node on each call, so callers never share one instance.
        return new Node() {
          Label = String.Empty,
          Info = String.Empty,
          Type = NodeType.Unknown
        };
      }
    }

    [XmlIgnore]
    public object Info { get; set; }

    [XmlArray]
    public Node[] ChildNodes { get; set; }

    public Node() {
      PresentMedia = "";
      Description = "";
      Resource = "";
      ParentID = "";
      Label = "";

      RepulsionKoeff = 1;

      // Goes through the Color setter, so every new node starts with CustomColor true and
      // R=G=B=255.
      Color = Color.FromRgb(0xFF, 0xFF, 0xFF);

      // Each constructed node, including a clone, gets its own GUID string as ID.
      ID = Guid.NewGuid().ToString();
      Angle = null;
      Properties = new NodeProperty[] { };
    }

    /// <summary>
    /// Полностью очистить информацию о родительской ноде
    /// </summary>
    public void ResetParent() {
      // Cleared explicitly because the ParentNode setter does not touch ParentID when given null.
      ParentID = "";
      ParentNode = null;
    }

		public object Clone() {
      // The copy gets a new ID and no parent. Example: a source with CustomColor false reads as
      // Transparent, so the copy's R, G and B become 0 and its flag is then reset to false.
      return new Node() {
        Label = Label,
        Type = Type,
        Resource = Resource,
        PresentMedia = PresentMedia,
        Graph = Graph,
        
        Angle = Angle,
        Order = Order,
        Color = Color,
        // Color's setter sets the flag, so it is copied after it.
        CustomColor = CustomColor,

        IsVisible = IsVisible,
        IsChildSelected = IsChildSelected,

        IsExpanded = IsExpanded,

        Description = Description
      };
    }
	}
}
