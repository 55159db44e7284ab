using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Graphite
{
    /// <summary>
    /// The composition: its nodes, the edges that join each member to its group (From is the
    /// member, To the group), and the view and background it was saved with. It is saved as XML,
    /// the .cmp file; the edges are not written, since each member names its group in ParentID.
    /// </summary>
    public class Graph
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Graph));

        private readonly List<Node> nodes = new List<Node>();
        private readonly List<Edge> edges = new List<Edge>();

        /// <summary>
        /// Raised for each node added, so that the canvas shows it.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeAdded;

        /// <summary>
        /// Raised for each edge removed, so that the canvas drops its line.
        /// </summary>
        public event EventHandler<EdgeEventArgs> EdgeRemoved;

        [XmlArray]
        public List<Node> Nodes
        {
            get { return nodes; }
        }

        [XmlIgnore]
        public List<Edge> Edges
        {
            get { return edges; }
        }

        [XmlAttribute]
        public double Scale { get; set; }

        /// <summary>
        /// NaN when no camera is stored.
        /// </summary>
        [XmlAttribute]
        public double CameraX { get; set; }

        [XmlAttribute]
        public double CameraY { get; set; }

        /// <summary>
        /// The id of the background image shown behind the composition.
        /// </summary>
        [XmlAttribute]
        public int BackgroundImage { get; set; }

        public Graph()
        {
            CameraX = double.NaN;
            CameraY = double.NaN;
        }

        /// <summary>
        /// A node already in the graph is not added again.
        /// </summary>
        public void AddNode(Node node)
        {
            if (nodes.Contains(node))
                return;
            nodes.Add(node);
            node.Graph = this;
            if (NodeAdded != null)
                NodeAdded(this, new NodeEventArgs(node));
        }

        public void AddEdge(Node from, Node to)
        {
            if (!edges.Any(e => e.From == from && e.To == to))
                edges.Add(new Edge(from, to));
        }

        public void RemoveEdge(Node from, Node to)
        {
            Edge edge = edges.FirstOrDefault(e => e.From == from && e.To == to);
            if (edge == null)
                return;
            edges.Remove(edge);
            if (EdgeRemoved != null)
                EdgeRemoved(this, new EdgeEventArgs(edge));
        }

        /// <summary>
        /// True when the two nodes are joined, in either direction.
        /// </summary>
        public bool HasEdge(Node node, Node otherNode)
        {
            return edges.Any(e => e.From == node && e.To == otherNode || e.From == otherNode && e.To == node);
        }

        /// <summary>
        /// The nodes that node is joined to: the group a member is in.
        /// </summary>
        public List<Node> ChildrenOf(Node node)
        {
            return edges.Where(e => e.From == node).Select(e => e.To).ToList();
        }

        /// <summary>
        /// The nodes joined to node: the members of a group.
        /// </summary>
        public List<Node> ParentsOf(Node node)
        {
            return edges.Where(e => e.To == node).Select(e => e.From).ToList();
        }

        public IList<Node> AdjacentNodes(Node node)
        {
            return ChildrenOf(node).Concat(ParentsOf(node)).ToList();
        }

        public void Clean()
        {
            edges.Clear();
            nodes.Clear();
        }

        /// <summary>
        /// This graph takes the nodes, edges, view and background of source.
        /// </summary>
        public void RefreshGraph(Graph source)
        {
            Scale = source.Scale;
            CameraX = source.CameraX;
            CameraY = source.CameraY;
            BackgroundImage = source.BackgroundImage;
            foreach (Node node in source.Nodes.ToList())
                AddNode(node);
            foreach (Edge edge in source.Edges.ToList())
                AddEdge(edge.From, edge.To);
        }

        /// <summary>
        /// A deep copy: every node with all it saves, its ID included, and the edges between the
        /// copies.
        /// </summary>
        public Graph Clone()
        {
            Graph copy;
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                copy = (Graph)serializer.Deserialize(stream);
            }
            copy.LinkNodes();
            foreach (Edge edge in edges)
                copy.AddEdge(copy.FindNode(edge.From.ID), copy.FindNode(edge.To.ID));
            return copy;
        }

        public void SerializeGraph(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Reads a composition into a new graph; null when the file cannot be read. With
        /// replaceResource (a package import) each Resource and PresentMedia that names a file
        /// unpacked into adhocFolder points at that file; the addresses of remote nodes stay.
        /// </summary>
        public Graph DeserializeGraph(string fileName, bool replaceResource, string adhocFolder)
        {
            Graph graph;
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    graph = (Graph)serializer.Deserialize(stream);
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }

            graph.LinkNodes();
            foreach (Node node in graph.Nodes)
            {
                if (node.ParentNode != null)
                    graph.AddEdge(node, node.ParentNode);
                if (replaceResource)
                {
                    if (node.Type != NodeType.ImageURL && node.Type != NodeType.Web && node.Type != NodeType.VideoURL)
                        node.Resource = PackagedFile(node.Resource, adhocFolder);
                    node.PresentMedia = PackagedFile(node.PresentMedia, adhocFolder);
                }
            }
            return graph;
        }

        private static string PackagedFile(string path, string folder)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string packaged = Path.Combine(folder, Path.GetFileName(path));
            return File.Exists(packaged) ? packaged : path;
        }

        /// <summary>
        /// Gives each node of a read graph its Graph, and each member the group its ParentID
        /// names.
        /// </summary>
        private void LinkNodes()
        {
            foreach (Node node in nodes)
            {
                node.Graph = this;
                if (!string.IsNullOrEmpty(node.ParentID))
                    node.ParentNode = FindNode(node.ParentID);
            }
        }

        private Node FindNode(string id)
        {
            return nodes.FirstOrDefault(n => n.ID == id);
        }
    }
}
