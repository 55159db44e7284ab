/*
 * Computes attraction scores between top-level nodes (those with an empty ParentID) and keeps them
 * in the shared static Attractions table, which GetNodesAttraction reads. CalculateAttractions
 * must run first: it clears the table, adds a key for every node, and scores root pairs by
 * comparing basis properties. CalculateSummaryNodeProperties averages those properties over each
 * node and the nodes Utility.ParentNodes returns for it. CalculateNodeTagsAttractions then merges
 * branch tags into root descriptions and rescales or adds entries by shared tags.
 * SetClusterModeState picks which named property counts as basis, and GetAllTags lists every
 * distinct tag plus the CustomCriteria words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Graphite
{
    /// <summary>
    /// Модуль кластеризации
    /// </summary>
    public class Cluster
    {
        /// <summary>
        /// Режимы кластеризации
        /// </summary>
        public enum ClusterModes { Name, Type, Size, Date, Rating, Tags };
        
        /// <summary>
        /// Коллекция расчитанных расстояний
        /// </summary>
        private static Dictionary<Node, List<NodeValuePair>> Attractions = new Dictionary<Node, List<NodeValuePair>>();

        /// <summary>
        /// Критерии объединения тегов в кластер
        /// </summary>
        public static string CustomCriteria { get; set; }
        public static bool IsTagClustering { get; set; }

        /// <summary>
        /// Текущая точка притяжения
        /// </summary>
        public static Point AttractionPoint { get; set; }
        public static bool AttractionPointEnabled { get; set; }
        public static double RepulsionUserKoeff { get; set; }
  
        /// <summary>
        /// Runs before any member is first used, so CustomCriteria is a non-null empty string when
        /// CalculateNodeTagsAttractions or GetAllTags splits it. Splitting an empty string yields
        /// one empty piece, which keeps the criteria weight w at 1 until words are set.
        /// </summary>
        static Cluster()
        {
            CustomCriteria = "";
            RepulsionUserKoeff = 1;
            AttractionPoint = new Point(0, 0);
        }

        /// <summary>
        /// Суммировать базисные характеристики ветки
        /// </summary>
        public static List<NodeProperty> CalculateSummaryNodeProperties(Node node)
        {
            // The result holds new NodeProperty objects, so the averaging below never changes
            // node.Properties. Props starts with the node's own basis properties, each counted
            // once; a node with two basis properties of the same name makes PropsCount.Add throw.
            List<NodeProperty> Props = new List<NodeProperty>();
            Dictionary<string, int> PropsCount = new Dictionary<string, int>();

            foreach (NodeProperty p in node.Properties)
            {
                NodeProperty np = p;
                if (np.IsBasis)
                {
                    PropsCount.Add(np.PropertyName, 1); 
                    Props.Add(new NodeProperty() { PropertyName = np.PropertyName, PropertyValue = np.PropertyValue, IsBasis = true });
                }
            }

            // Each related node is summarized recursively, so its value arrives already averaged
            // over its own branch and counts as a single sample here, however deep that branch is.
            foreach (Node pNode in Utility.ParentNodes(node))
            {
                List<NodeProperty> list = new List<NodeProperty>();
                list = CalculateSummaryNodeProperties(pNode);
                  
                foreach (NodeProperty p in list)
                {
                    if (p.IsBasis)
                    {
                        int IsFind = 0;
                        foreach (NodeProperty pNode2 in Props)
                        {
                            // Names match ignoring case. A matching value is added to the running
                            // sum (the / 1 leaves it unchanged) and its count goes up, while an
                            // unmatched name is appended with a count of 1.
                            if (p.PropertyName.ToLower() == pNode2.PropertyName.ToLower())
                            {
                                IsFind++;
                                pNode2.PropertyValue = (p.PropertyValue + pNode2.PropertyValue) / 1;
                                PropsCount[p.PropertyName]++;
                            }
                        }
                        if (IsFind == 0)
                        {
                            Props.Add(new NodeProperty() { PropertyName = p.PropertyName, PropertyValue = p.PropertyValue, IsBasis = true });
                            PropsCount.Add(p.PropertyName, 1);
                        }
                    }
                }
            }
            
            // Sums become averages only when there was at least one related node. Example: an own
            // value of 4 and one related node whose summary value is 2 give a sum of 6 over a
            // count of 2, so 3.
            if (Utility.ParentNodes(node).Count != 0)
                foreach (NodeProperty p in Props)
                    p.PropertyValue = p.PropertyValue / PropsCount[p.PropertyName];
    
            return Props;
        }

        /// <summary>
        /// Must run before CalculateNodeTagsAttractions and GetNodesAttraction, because both index
        /// Attractions by node. Every node in Nodes gets a key, roots or not, and listing the same
        /// node twice makes Attractions.Add throw. Only pairs where both nodes are roots are
        /// scored, each ordered pair separately, and both summaries are recomputed for every pair.
        /// </summary>
        public static void CalculateAttractions(List<Node> Nodes)
        {
            Attractions.Clear();
            // рассчитываем сумму базисных характеристик для каждой ветви
            // в каждой ветви базисные признаки могут суммироваться несколько раз
             
            for (int i = 0; i < Nodes.Count(); i++)
            {
                Attractions.Add(Nodes[i], new List<NodeValuePair>());
                for (int j = 0; j < Nodes.Count(); j++)
                {
                    if (Nodes[i] == Nodes[j])
                        continue;
    
                    // Starts at 1 and is multiplied once per pair of basis properties with the
                    // same name, ignoring case: equal values multiply it by 30, others by 3 over
                    // their gap. Example: values 5 and 4 give a factor of 3, values 5 and 2 give
                    // 1, and a gap above 3 gives a factor below 1, so larger scores mean closer
                    // values.
                    double distance = 1;

                    if (Nodes[i].ParentID == "" && Nodes[j].ParentID == "")
                    {
                        // Кластеризация по базисным характеристикам
                        List<NodeProperty> Props1 = CalculateSummaryNodeProperties(Nodes[i]) ;
                        List<NodeProperty> Props2 = CalculateSummaryNodeProperties(Nodes[j]);
                        foreach (NodeProperty p1 in Props1)
                        {
                            foreach (NodeProperty p2 in Props2)
                            {                
                                if (p1.PropertyName.ToLower() == p2.PropertyName.ToLower())
                                {
                                    if (p1.PropertyValue != p2.PropertyValue)
                                        distance *= 3 / Math.Abs(p1.PropertyValue - p2.PropertyValue);
                                    else
                                        distance *= 30;
                                }
                            }
                        }
    
                        /////////////////////////////////////////////////////////////////////////
                        // Расчет одинаковых кластеров
                                     
                        NodePair nodePair = new NodePair() { Node1 = Nodes[i], Node2 = Nodes[j] };
                        // A result of exactly 1, from no shared basis names or from factors that
                        // cancel out, records nothing, so GetNodesAttraction then returns 0 for
                        // the pair.
                        if (distance != 1)
                        {
                            //расчитываем притягиватели
                            NodeValuePair nvp = new NodeValuePair();
                            nvp.node = Nodes[j];
                            nvp.attraciton = distance;
                            Attractions[Nodes[i]].Add(nvp);

                        }
                        /////////////////////////////////////////////////////////////////////////  
                    }
                }
             }
        }
  
        /// <summary>
        /// Получить схожесть по базисным признакам для вызываемого метода класса Graph
        /// </summary>
        public static double GetNodesAttraction(Node node1, Node node2)
        {
            // Indexing Attractions throws KeyNotFoundException when node1 was not in the last
            // CalculateAttractions list. A missing partner returns 0, and when the list holds
            // several entries for node2 the first one wins.
            NodeValuePair nvp = Attractions[node1].Where(p => p.node == node2).FirstOrDefault();
            if (nvp != null)
                return nvp.attraciton;
            return 0;
        }
        
        /// <summary>
        /// For every node, finds the property whose exact, case-sensitive name equals the mode's
        /// enum name and sets its IsBasis flag. That flag decides what
        /// CalculateSummaryNodeProperties counts. Only the first such property per node is changed,
        /// and nodes without it are skipped.
        /// </summary>
        public static void SetClusterModeState(List<Node> Nodes, ClusterModes mode, bool isBasis)
        {
            foreach (Node node in Nodes)
            {
                NodeProperty np;
                switch (mode)
                {
                    case ClusterModes.Date:
                        np = node.Properties.Where(p => p.PropertyName == "Date").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                    case ClusterModes.Name:
                        np = node.Properties.Where(p => p.PropertyName == "Name").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                    case ClusterModes.Rating:
                        np = node.Properties.Where(p => p.PropertyName == "Rating").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                    case ClusterModes.Size:
                        np = node.Properties.Where(p => p.PropertyName == "Size").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                    case ClusterModes.Type:
                        np = node.Properties.Where(p => p.PropertyName == "Type").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                    case ClusterModes.Tags:
                        np = node.Properties.Where(p => p.PropertyName == "Tags").FirstOrDefault();
                        if (np != null)
                            np.IsBasis = isBasis;
                        break;
                }
            }
        }

        //СС кластеризации по тегам
        private static void FillGroupsTags(List<Node> nodes) 
        {
            // Only roots for which Utility.ParentNodes returns something are rewritten. Their
            // Description is replaced by the merged tag list joined with single spaces, with empty
            // pieces dropped and a trailing space left, so the tag pass later compares whole
            // branches.
            List<Node> listNode = nodes.Where(n => n.ParentID == "" && Utility.ParentNodes(n).Count != 0).ToList();
            foreach (Node n in listNode) 
            {
                StringBuilder sb = new StringBuilder();
                foreach (string nTags in FillGroupTags(n))
                {
                    if (nTags != "")
                    {
                        sb.Append(nTags);
                        sb.Append(" ");
                    }
                }
                n.Description = sb.ToString();
            }
        }
      
        /// <summary>
        /// Формируем из тегов ноды и её ветви общий список тегов
        /// </summary>
        private static string[] FillGroupTags(Node node) 
        {
            // The node's own pieces come first, then each new piece from related nodes in visit
            // order. Example: own "a b" and one related node with "b c" give a, b, c. The presence
            // check uses the untrimmed piece but stores the trimmed one, and the node's own pieces
            // are not deduplicated.
            string[] tags = node.Description.Split(' ');
            foreach (Node n in Utility.ParentNodes(node))
            {
                string[] tags2 = FillGroupTags(n);
                foreach (string tag2 in tags2)
                {
                    if (tags.ToList().IndexOf(tag2) < 0)
                    {
                        List<string> t = tags.ToList();
                        t.Add(tag2.Trim());
                        tags = t.ToArray();
                    }
                }
            }
         
             return tags;
        }
      
            /// <summary>
        /// расчет сходства по тегам
        /// </summary>
        public static void CalculateNodeTagsAttractions(List<Node> nodes)
        {
            // w counts the space-separated pieces of CustomCriteria, so an empty string gives 1
            // and "red big" gives 2. Only this count, not the words themselves, affects the
            // scores.
            int w = CustomCriteria.ToLower().Split(' ').Count();
            // Runs before the comparisons so that each root's Description already holds its
            // branch's tags. The descriptions stay rewritten after this method returns.
            FillGroupsTags(nodes);
            for (int i = 0; i < nodes.Count(); i++)
            {
                if (nodes[i].ParentID != "")
                    continue;

                // The inner loop does not skip j equal to i, so each root is also scored against
                // itself.
                for (int j = 0; j < nodes.Count(); j++)
                {
                    if (nodes[j].ParentID != "")
                        continue;

                    // Кластеризация по тегам и пользовательским критериям
                    string[] tags1 = nodes[i].Description.ToLower().Split(' ');
                    string[] tags2 = nodes[j].Description.ToLower().Split(' ');
                    // n counts matching piece pairs after lowercasing and trimming. Empty pieces
                    // count too, so two descriptions that both end in a space already share one
                    // match.
                    int n = GetEqualTags(tags1, tags2);
                    if (n != 0)
                    {
                        // Throws if nodes[i] got no key from CalculateAttractions. An existing
                        // basis score is scaled by w / n and moved to the end of the list, so more
                        // shared tags make it smaller. Example: 30 with w = 2 and n = 3 becomes
                        // 20.
                        NodeValuePair nvp = Attractions[nodes[i]].Where(p => p.node == nodes[j]).FirstOrDefault();
                        if (nvp != null)
                        {
                            NodeValuePair m = new NodeValuePair() { node = nodes[j], attraciton = nvp.attraciton * w / n };
                            Attractions[nodes[i]].Remove(nvp);
                            Attractions[nodes[i]].Add(m);
                        }
                        else
                        {
                            // 6 * w / n is worked in doubles. Example: w = 1 and n = 4 give 1.5.
                            NodeValuePair m = new NodeValuePair() { node = nodes[j], attraciton = 6.0 * w / n };
                            Attractions[nodes[i]].Add(m);                       
                        }
                    }
                    else
                    {
                        // With no shared tags, a score of 1 is appended even when a basis entry
                        // for the pair already exists. GetNodesAttraction returns the first entry,
                        // so the older score stays in effect.
                        NodeValuePair m = new NodeValuePair() { node = nodes[j], attraciton = 1 };
                        Attractions[nodes[i]].Add(m);
                    }
                }            
            }
        }

        //получить кл-во равных тегов
        private static int GetEqualTags(string[] tags1, string[] tags2)
        {
            // Counts every matching pair, so repeated tags multiply: the pieces a, a against a
            // single a give 2.
            int n = 0;
            foreach (string tag1 in tags1)
            {
                foreach (string tag2 in tags2)
                {
                    if (tag1.Trim() == tag2.Trim())
                        n++;
                }
            }
            return n;
        }

        public static string GetAllTags(List<Node> nodes)
        {
            // Collects pieces from every Description, then the CustomCriteria words, keeping the
            // first occurrence of each in order, with case-sensitive comparison. Example:
            // descriptions "a b" and "b c" with criteria "d" return "a b c d".
            List<string> tagsList = new List<string>();
            foreach (Node n in nodes)
            {
                string[] tags = n.Description.Split(' ');
                foreach (string t in tags)
                {
                    string tag = t;
                    if (tagsList.IndexOf(tag) < 0)
                        tagsList.Add(tag.Trim());
                }
            }

            string[] customTags = CustomCriteria.Split(' ');
            foreach (string ct in customTags)
            {
                string tag = ct;
                if (tagsList.IndexOf(tag) < 0)
                    tagsList.Add(tag.Trim());
            }

            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (string t in tagsList)
            {
                string tag = t;
                // i counts every list entry, empty ones included, so the separator is skipped only
                // after the very last entry.
                i++;
                if (tag != "")
                {
                    sb.Append(tag);
                    if (i != tagsList.Count)
                        sb.Append(" ");
                }
            }
            // An empty last piece leaves a space after the last tag, which is dropped.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Структура "пара нод"
        /// </summary>
        struct NodePair
        {
            public Node Node1;
            public Node Node2;
        }

        /// <summary>
        /// Класс "Позиция ярлыка - его схожести"
        /// </summary>
        private class NodeValuePair
        {
            /// <summary>
            /// One scored partner. The tag pass replaces these entries rather than editing them.
            /// </summary>
            public Node node ;
            public double attraciton;
        }
    }
}
