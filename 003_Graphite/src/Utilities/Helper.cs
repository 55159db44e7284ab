/*
 * Static helpers for nodes and media. They produce random colours, spot web links, map file
 * extensions to node types, read and strip extensions, and join node lists. Two of them fetch a
 * page over HTTP with WebClient and pull out its title with a regular expression.
 * GenerateRandomColor draws from the one Random shared by the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using Point = System.Windows.Point;

using System.Windows.Threading;


namespace Graphite.Utilities
{
    public class Helper
    {
        public static Color GenerateRandomColor()
        {
            // Each channel comes from a separate draw on the shared generator, so repeated calls
            // give independent colours.
            return Color.FromRgb((byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)rand.Next(0, 255));
        }

        public static bool IsWebNode(string link)
        {
            int image = link.IndexOf("http");
            if (image == -1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Expects the leading dot that FileInfo.Extension gives. ".JPG" maps to Image through
        /// ToLower, while "jpg" without the dot and any unlisted extension give Unknown.
        /// </summary>
        public static NodeType GetNodeTypeByExtension(string ext)
        {
            switch (ext.ToLower())
            {
                case ".wrl":
                    return NodeType.Web;
                case ".jpg":
                case ".bmp":
                case ".jpeg":
                case ".png":
                case ".gif":
                case ".tiff":
                    return NodeType.Image;
                case ".avi":
                case ".mpeg":
                case ".wmv":
                case ".mpg":
                case ".mov":
                case ".mp4":
                case ".m4v":
                    return NodeType.Video;
                case ".mp3":
                case ".wma":
                case ".wav":
                    return NodeType.Audio;
                case ".txt":
                    return NodeType.Text;
                case ".pdf":
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                case ".ppt":
                case ".pptx":
                case ".odt":
                case ".ods":
                case ".odp":
                    return NodeType.Document;
                default:
                    return NodeType.Unknown;

            }
        }

        /// <summary>
        /// Returns the extension with its dot, such as ".txt", only for a file that exists. A
        /// missing file, or a path FileInfo rejects, gives "".
        /// </summary>
        public static string GetFileExtension(string filePath)
        {

            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                if (fileInfo.Exists)
                    return fileInfo.Extension;
                else
                    return "";

            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The pieces before the last dot are joined with their dots, so "a.b.txt" gives "a.b"; a
        /// string with no dot is returned as is.
        /// </summary>
        public static string RemoveExtension(string s)
        {
            // A name that starts with a dot, such as ".txt", splits into "" and "txt" and comes
            // back as "".
            string tmp = "";
            string [] split = s.Split('.');
            if (split.Count() > 1)
            {
                for (int i = 0; i < split.Count()-1; i++)
                {
                    tmp += (i == 0 ? "" : ".") + split[i];
                }
            }
            else return s;
            return tmp;
        }

        /// <summary>
        /// Each overload builds a new list with the arguments in order and leaves the inputs
        /// unchanged.
        /// </summary>
        public static List<Node> ConcatNodes(Node node1, Node node2)
        {
            List<Node> n = new List<Node>();
            n.Add(node1);
            n.Add(node2);
            return n;
        }

        public static List<Node> ConcatNodes(Node node1,List<Node> nodes){
            List<Node> n = new List<Node>();
            n.Add(node1); n.AddRange(nodes);
            return n;
        }

        public static List<Node> ConcatNodes(List<Node> nodes1,List<Node> nodes2){
            List<Node> n = new List<Node>();
            n.AddRange(nodes1); n.AddRange(nodes2);
            return n;
        }

        public static string FetchHTML(string sUrl)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                // Blocks until the whole page has downloaded, and throws on network or HTTP
                // errors; the client is disposed when the call returns.
                return client.DownloadString(sUrl);
            }
        }

        public static string FetchTitleFromHTML(string sHtml)
        {
            // The lookbehind lets the title tag carry attributes, and [\s\S]* is greedy, so the
            // match runs up to the last "</title>". "<title> Home </title>" gives "Home".
            string sRegexPattern = "(?<=<title.*>)([\\s\\S]*)(?=</title>)";
            System.Text.RegularExpressions.Regex ex = new System.Text.RegularExpressions.Regex(sRegexPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            System.Text.RegularExpressions.Match match =
                ex.Match(sHtml);

            // When there is no match, Value is "" and so is the result.
            return match.Value.Trim();
        }

        /// <summary>
        /// Seeded once from the clock's ticks, truncated to int; every call to GenerateRandomColor
        /// shares this instance.
        /// </summary>
        static Random rand = new Random((int)DateTime.Now.Ticks);
    }


}
