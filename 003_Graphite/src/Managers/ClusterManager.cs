/*
 * Computes pairwise attraction values between top-level nodes and holds the clustering settings.
 * CalculateAttractions fills the shared Attractions table from basis properties summed up over
 * each node and, recursively, the nodes Utility.ParentNodes returns for it.
 * CalculateNodeTagsAttractions then rewrites group descriptions as merged tag lists and scales or
 * adds table entries by shared tags, so it needs CalculateAttractions to have run first.
 * GetNodesAttraction reads the table. SetClusterModeState chooses which named property counts as a
 * basis, so it affects the attraction pass only when called before it; Reset restores the settings
 * but leaves the table as it is.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace Graphite.Managers
{
    public class ClusterManager : Singleton<ClusterManager>
    {
        #region Private members

        /// <summary>
        /// Raised by the IsEnabled setter with the new value on every assignment, even when the
        /// value does not change.
        /// </summary>
        public event Action<bool> ChangeClusterState;

        private bool isEnabled;

        /// <summary>
        /// One directed table entry: the other node and the attraction from the owning key node
        /// towards it.
        /// </summary>
        private class NodeValuePair
        {
            public Node node;
            public double attraciton;
        }

        /// <summary>
        /// Keyed by source node. CalculateAttractions clears and rebuilds it,
        /// CalculateNodeTagsAttractions replaces or appends entries, and GetNodesAttraction reads
        /// it.
        /// </summary>
        private Dictionary<Node, List<NodeValuePair>> Attractions = new Dictionary<Node, List<NodeValuePair>>();

        private string customCriteria;
        private bool tagsClusterState;
        private Point attractionPoint;
        private bool attractionPointEnabled;
        /// <summary>
        /// Only stored and read here; Reset and the constructor set it back to 1.
        /// </summary>
        private double repulsionUserKoeff;

        #endregion

        #region Public members

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // The field is written before the event is raised, so handlers that read IsEnabled
                // already see the new value.
                isEnabled = value;
                if (ChangeClusterState != null) ChangeClusterState(value);
            }
        }

        public string CustomCriteria
        {
            get { return customCriteria; }
            set { customCriteria = value; }
        }

        public bool IsTagClustering
        {
            get { return tagsClusterState; }
            set { tagsClusterState = value; }
        }

        public Point AttractionPoint
        {
            get { return attractionPoint; }
            set { attractionPoint = value; }
        }

        public bool AttractionPointEnabled
        {
            get { return attractionPointEnabled; }
            set { attractionPointEnabled = value; }
        }

        public double RepulsionUserKoeff
        {
            get { return repulsionUserKoeff; }
            set { repulsionUserKoeff = value; }
        }

        #endregion

        public enum ClusterModes: int
        {
            Name, Type, Size, Date, Rating, Tags, AUTO_ARRANGE
        }

        #region Methods

        public ClusterManager()
        {
            CustomCriteria = "";
            RepulsionUserKoeff = 1;
            AttractionPoint = new Point(0, 0);
        }

        #region Attraction function calculation
        //находит для ноды кол-во и список основных свойств
        public List<NodeProperty> CalculateSummaryNodeProperties(Node node)
        {
            // Holds copies of the basis properties, so the node's own property objects are never
            // changed by the averaging below.
            List<NodeProperty> basicNodeProperties = new List<NodeProperty>();
            // Counts how many values were added into each property name, to turn the sums into
            // means at the end. Add throws if the node has two basis properties with the same
            // name.
            Dictionary<string, int> PropertyCalcDictionary = new Dictionary<string, int>();
            NodeProperty property;
            foreach (var pr in node.Properties)
            {
                property = pr;
                if (property.IsBasis)
                {
                    PropertyCalcDictionary.Add(property.PropertyName, 1);
                    basicNodeProperties.Add(new NodeProperty() { PropertyName = property.PropertyName, PropertyValue = property.PropertyValue, IsBasis = true });
                }
            }

            // Recurses into each related node, so a node's summary merges the summaries of the
            // whole subtree that Utility.ParentNodes reaches from it.
            foreach (var item in Utility.ParentNodes(node))
            {
                List<NodeProperty> childBasicProperteis = new List<NodeProperty>();
                childBasicProperteis = CalculateSummaryNodeProperties(item);
                foreach (var chp in childBasicProperteis)
                {
                    if (chp.IsBasis)
                    {
                        int isPropAlreadyAdded = 0;
                        foreach (var bnp in basicNodeProperties)
                        {
                            if (chp.PropertyName.ToLower() == bnp.PropertyName.ToLower())
                            {
                                isPropAlreadyAdded++;
                                // Dividing by 1 leaves the plain sum. For example, values 2 and 4
                                // give 6 here, and the count of 2 turns that into 3 later on.
                                bnp.PropertyValue = (chp.PropertyValue + bnp.PropertyValue) / 1;
                                PropertyCalcDictionary[chp.PropertyName] = PropertyCalcDictionary[chp.PropertyName] + 1;
                            }
                        }
                        if (isPropAlreadyAdded == 0)
                        {
                            basicNodeProperties.Add(new NodeProperty() { PropertyName = chp.PropertyName, PropertyValue = chp.PropertyValue, IsBasis = true });
                            PropertyCalcDictionary.Add(chp.PropertyName, 1);
                        }
                    }
                }
            }
            // Nodes with no related nodes skip this step; each of their counts is 1, so their
            // values are left unchanged.
            if (Utility.ParentNodes(node).Count != 0)
                foreach (var prcd in basicNodeProperties)
                {
                    property = prcd;
                    property.PropertyValue = property.PropertyValue / PropertyCalcDictionary[property.PropertyName];

                }
            return basicNodeProperties;
        }

        private struct NodePair
        {
            public Node Node1;
            public Node Node2;
        }

        /// <summary>
        /// Produces entries only for ordered pairs of distinct top-level nodes, so both A to B and
        /// B to A are stored. A node that appears twice in the list makes the Add below throw.
        /// </summary>
        public void CalculateAttractions(List<Node> Nodes)
        {
            Attractions.Clear();
            for (int i = 0; i < Nodes.Count(); i++)
            {
                Attractions.Add(Nodes[i], new List<NodeValuePair>());
                for (int j = 0; j < Nodes.Count(); j++)
                {
                    if (Nodes[i] == Nodes[j]) continue;

                    // Starts at the neutral value 1; each property name the two summaries share
                    // multiplies it.
                    double attraction = 1;

                    if (Nodes[i].ParentID == "" && Nodes[j].ParentID == "")
                    {
                        List<NodeProperty> basicnodeProperties1 = CalculateSummaryNodeProperties(Nodes[i]);
                        List<NodeProperty> basicnodeProperties2 = CalculateSummaryNodeProperties(Nodes[j]);

                        foreach (var property1 in basicnodeProperties1)
                        {
                            foreach (var property2 in basicnodeProperties2)
                            {
                                if (property1.PropertyName.ToLower() == property2.PropertyName.ToLower())
                                {
                                    // Equal values multiply by 30, and unequal ones by 3 divided
                                    // by their gap. For example, one equal property and one with
                                    // values 5 and 7 give 30 * 1.5 = 45. A gap of more than 3
                                    // pushes the result below 1.
                                    if (property1.PropertyValue == property2.PropertyValue)
                                        attraction = attraction * 30.0;
                                    else
                                        attraction = attraction * (3.0 / Math.Abs(property1.PropertyValue - property2.PropertyValue));
                                }
                            }
                        }

                        NodePair NodePair = new NodePair();
                        NodePair.Node1 = Nodes[i];
                        NodePair.Node2 = Nodes[j];

                        // Pairs that share no property names keep exactly 1 and are not stored, so
                        // GetNodesAttraction returns 0 for them.
                        if (attraction != 1)
                        {
                            NodeValuePair nvp = new NodeValuePair();
                            nvp.node = Nodes[j];
                            nvp.attraciton = attraction;
                            Attractions[Nodes[i]].Add(nvp);
                        }
                    }
                }
            }
        }

        public double GetNodesAttraction(Node node1, Node node2)
        {
            // Returns the first matching entry, so when there are duplicates the earlier entry
            // wins. The indexer throws if node1 was never added as a key.
            var nvp = Attractions[node1].Where(p => p.node == node2).FirstOrDefault();
            if (nvp != null) return nvp.attraciton;
            else return 0;
        }
        #endregion

        #region Clustering by tags
        /// <summary>
        /// Matches the property name exactly and is case-sensitive, and only the first property
        /// with that name is changed. AUTO_ARRANGE falls into default and changes nothing.
        /// </summary>
        public void SetClusterModeState(List<Node> Nodes, ClusterModes mode, bool isBasis)
        {
            NodeProperty pr;
            foreach (var node in Nodes)
            {
                switch (mode)
                {
                    case ClusterModes.Date:
                        pr = node.Properties.Where(p => p.PropertyName == "Date").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    case ClusterModes.Name:
                        pr = node.Properties.Where(p => p.PropertyName == "Name").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    case ClusterModes.Rating:
                        pr = node.Properties.Where(p => p.PropertyName == "Rating").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    case ClusterModes.Size:
                        pr = node.Properties.Where(p => p.PropertyName == "Size").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    case ClusterModes.Type:
                        pr = node.Properties.Where(p => p.PropertyName == "Type").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    case ClusterModes.Tags:
                        pr = node.Properties.Where(p => p.PropertyName == "Tags").FirstOrDefault();
                        if (pr != null) pr.IsBasis = isBasis;
                        break;
                    default:
                        break;
                }
            }
            // A true isBasis turns clustering on only when something listens to
            // ChangeClusterState. A false isBasis never turns it off.
            if (isBasis && ChangeClusterState != null)
            {
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Leaves AttractionPoint and the Attractions table untouched.
        /// </summary>
        public void Reset()
        {
            CustomCriteria = "";
            IsEnabled = false;
            IsTagClustering = false;
            RepulsionUserKoeff = 1;
            AttractionPointEnabled = false;
        }

        //заполнение типичных тегов для групп (разделение исходит из того, что описание ноды не должно содержать знака ' ')
        private void FillGroupsTags(List<Node> nodes)
        {
            // Groups are top-level nodes that have related nodes. Their Description is
            // overwritten, so after this it holds the merged tags of the subtree.
            List<Node> groupNodes = nodes.Where(n => n.ParentID == "" && Utility.ParentNodes(n).Count != 0).ToList();
            StringBuilder sb;

            foreach (Node gn in groupNodes)
            {
                sb = new StringBuilder();
                foreach (var tag in FillGroupTags(gn))
                {
                    if (tag != "")
                    {
                        sb.Append(tag);
                        sb.Append(" ");
                    }
                }
                // Each non-empty tag is followed by one space, so "a b" becomes "a b " with a
                // trailing space.
                gn.Description = sb.ToString();
            }
        }

        //заполнение типичных тегов для групп (рекурсивно для дочерних)
        private string[] FillGroupTags(Node node)
        {
            // Starts with the node's own tags and then adds those of each related node in order,
            // one level of recursion per level of the subtree.
            string[] childTags = node.Description.Split(new Char[] { ' ' });
            foreach (var item in Utility.ParentNodes(node))
            {
                string[] tags = FillGroupTags(item);
                foreach (var tag in tags)
                {
                    // The lookup uses the raw tag but the trimmed tag is stored, and the check is
                    // case-sensitive, so "Tag" and "tag" are both kept.
                    if (childTags.ToList().IndexOf(tag) < 0)
                    {
                        List <string> buff = childTags.ToList();
                        buff.Add(tag.Trim());
                        childTags = buff.ToArray();
                    }
                }
            }
            return childTags;
        }

        public void CalculateNodeTagsAttractions(List<Node> nodes)
        {
            // Must run before the splitting below, because it rewrites the group descriptions that
            // are compared here.
            FillGroupsTags(nodes);       
            string[] defaultTags = CustomCriteria.ToLower().Split(new Char[] { ' ' });
            // The number of space-separated pieces in CustomCriteria; the two scaling formulas
            // below multiply by it.
            int criteriaTagCount = defaultTags.Count();
            for (int i = 0; i < nodes.Count(); i++)
            {
                if (nodes[i].ParentID != "") continue;
                // j runs over every top-level node, i included, so a node also gets an entry for
                // itself.
                for (int j = 0; j < nodes.Count(); j++)
                {
                    if (nodes[j].ParentID != "") continue;

                    var space = new Char[] { ' ' };
                    string[] tags1 = nodes[i].Description.ToLower().Split(space);
                    string[] tags2 = nodes[j].Description.ToLower().Split(space);
                    
                    int equalTagsCount = GetEqualTags(tags1, tags2);
                    if (equalTagsCount != 0)
                    {
                        // Needs nodes[i] to be a key already, which CalculateAttractions ensures
                        // for the same nodes; otherwise the indexer throws.
                        var nvp = Attractions[nodes[i]].Where(p => p.node == nodes[j]).FirstOrDefault();
                        
                        if (nvp != null)
                        {
                            NodeValuePair nvp1 = new NodeValuePair();
                            nvp1.node = nodes[j];
                            // Scales the property-based value by criteria count over matches. With
                            // 3 criteria pieces and 2 matches, 45 becomes 45 * 3 / 2 = 67.5, so
                            // more shared tags give a smaller result.
                            nvp1.attraciton = (nvp.attraciton) * criteriaTagCount / equalTagsCount;
                            Attractions[nodes[i]].Remove(nvp);
                            Attractions[nodes[i]].Add(nvp1);
                        }
                        else
                        {
                            NodeValuePair nvp1 = new NodeValuePair();
                            nvp1.node = nodes[j];
                            // Worked in doubles, so 6 * 1 / 4 gives 1.5 and 6 * 2 / 4 gives 3.
                            nvp1.attraciton = (6.0 * criteriaTagCount / equalTagsCount);
                            Attractions[nodes[i]].Add(nvp1);
                        }
                    }
                    else
                    {
                        NodeValuePair nvp1 = new NodeValuePair();
                        nvp1.node = nodes[j];
                        // Added beside any entry CalculateAttractions already stored for the pair.
                        // GetNodesAttraction returns the earlier entry, so this 1 is read only
                        // when no earlier entry exists.
                        nvp1.attraciton = 1;
                        Attractions[nodes[i]].Add(nvp1);
                    }

                }
            }
        }

        //возвращает число совпавших тегов
        private int GetEqualTags(string[] tags1, string[] tags2)
        {
            // Counts every pair of pieces that trim to the same text, so repeats multiply: ["a",
            // "a"] against ["a"] gives 2.
            int equalTagCounter = 0;
            string tag1, tag2;

            foreach (string t1 in tags1)
            {
                tag1 = t1;
                foreach (string t2 in tags2)
                {
                    tag2 = t2;
                    if (tag1.Trim() == tag2.Trim()) equalTagCounter++;
                }
            }
            return equalTagCounter;
        }
        
        //возвращает все расставленные теги
        public string GetAllTags(List<Node> nodes)
        {
            // Takes distinct tags from all node descriptions first and then from CustomCriteria,
            // in order of first appearance, case-sensitive.
            List<string> tagsBuffer = new List<string>();
            string[] tags; string tag;

            foreach (Node n in nodes)
            {
                tags = n.Description.Split(new Char[] { ' ' });
                foreach (string t in tags)
                {
                    tag = t;
                    if (tagsBuffer.IndexOf(tag) < 0) tagsBuffer.Add(tag.Trim());
                }
            }

            tags = CustomCriteria.Split(new Char[] { ' ' });
            foreach (string t in tags)
            {
                tag = t;
                if (tagsBuffer.IndexOf(tag) < 0) tagsBuffer.Add(tag.Trim());
            }

            StringBuilder allTags = new StringBuilder();
            // Counts every buffered entry, skipped blank ones included, so that only the last
            // entry in the buffer gets no separator.
            int i = 0;
            foreach (var t in tagsBuffer)
            {
                 tag = t;
                 i++;
                 
                 if (tag != "")
                 {
                     allTags.Append(tag);
                     if (i != tagsBuffer.Count) allTags.Append(" ");
                 }
            }
            
            // An empty last piece leaves a space after the last tag, which is dropped.
            return allTags.ToString().TrimEnd();
        }
        #endregion

        #endregion
    }
}
