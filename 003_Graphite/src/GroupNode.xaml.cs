/*
 * A WPF icon for a group node that shows up to four media thumbnails taken from its related nodes,
 * or a folder image when none qualify. Refresh calls CreateThumb, which asks GetThumbList for a
 * random pick of at most four image or video nodes, gathered recursively from Utility.ParentNodes,
 * and binds each one to a fixed slot from thumb1 to thumb4. Size sets the container and thumbnail
 * panel to 2.5 times its value. IncreaseNode and DecreaseNode animate the container between 5 and
 * 2.5 times Size, and their completion handlers are attached once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Graphite.Controls;
using Graphite.Utilities;

namespace Graphite
{
    public partial class GroupNode : NodeIconBase
    {
        double size;
        bool selected;
        private bool thumbLoaded;

        public override bool Selected
        {
            get { return selected; }
            set
            {
                // The white border marks the unselected state; the selected look comes from the
                // "SelectedBorder" resource.
                selected = value;
                if (!value)
                {
                    Container.BorderBrush = Brushes.White;
                }
                else Container.BorderBrush = (LinearGradientBrush)TryFindResource("SelectedBorder");
            }
        }
        public override double Size
        {
            get { return size; }
            // For example, the constructor's Size of 15 gives a 37.5 by 37.5 container and
            // thumbnail panel.
            set { size = value; wpThumbs.Width = wpThumbs.Height = Container.Width = Container.Height = 2.5*value; }
        }
        public override Color Color
        {
            set { NodeColor.BorderBrush = new SolidColorBrush(value); }
        }
        public override Color Background
        {
            set { Container.Background = new SolidColorBrush(value); }
        }

        public GroupNode()
        {
            InitializeComponent();
            Selected = false;
            Size = 15;
            AddCompletedHandlers();
        }
        public override void Refresh()
        {
            base.Refresh();
            CreateThumb();
            // The parent border is hidden for nodes that have a ParentID and shown only for
            // top-level nodes.
            if (!String.IsNullOrEmpty(Node.ParentID))
                ParentBorder.Visibility = Visibility.Hidden;
            else
                ParentBorder.Visibility = Visibility.Visible; 
        }
        
        public void CreateThumb()
        {
            List<Node> thumbList = GetThumbList(Node); // Kullanılacak node'ların listesi

            // All four slots are cleared first so that slots left unused on this pass keep no
            // image from an earlier pass.
            thumb1.ClearThumb();
            thumb2.ClearThumb();
            thumb3.ClearThumb();
            thumb4.ClearThumb();

            if (thumbList.Count != 0)
            {
                imgFolder.Visibility = Visibility.Collapsed;
                // The panel is emptied so that only the first thumbList.Count slots are added
                // back, in order.
                wpThumbs.Children.Clear();

                for (int i = 0; i < thumbList.Count; i++)
                {
                    // The new control is always replaced by a fixed slot, because Take(4) keeps i
                    // between 0 and 3.
                    ThumbControl tmpThumb = new ThumbControl();
                    switch (i)
                    {
                        case 0: tmpThumb = thumb1; break;
                        case 1: tmpThumb = thumb2; break;
                        case 2: tmpThumb = thumb3; break;
                        case 3: tmpThumb = thumb4; break;
                    }
                    wpThumbs.Children.Add(tmpThumb);
                    try
                    {
                        // With no chosen preview, the node's own Type picks the source type; other
                        // types leave SourceType unchanged.
                        if (String.IsNullOrEmpty(thumbList[i].PresentMedia))
                        {
                            if (thumbList[i].Type == NodeType.Image || thumbList[i].Type == NodeType.ImageURL)
                            {
                                tmpThumb.SourceType = ThumbControl.SourceTypes.Image;
                            }
                            if (thumbList[i].Type == NodeType.VideoURL || thumbList[i].Type == NodeType.Video)
                            {
                                tmpThumb.SourceType = ThumbControl.SourceTypes.Video;
                            }

                        }
                        //eğer seçili preview varsa ona göre bir hareket yapılacak
                        else
                        {
                            string path = thumbList[i].PresentMedia;
                            // With a chosen preview, the type is inferred from the file extension
                            // of the preview path.
                            NodeType type = Utilities.Helper.GetNodeTypeByExtension(Utilities.Helper.GetFileExtension(path));
                            if (type == NodeType.Image || type == NodeType.ImageURL)
                                tmpThumb.SourceType = ThumbControl.SourceTypes.Image;
                            if (type == NodeType.Video || type == NodeType.VideoURL)
                                tmpThumb.SourceType = ThumbControl.SourceTypes.Video;
                        }
                        // The path follows the same choice as the type: PresentMedia when set,
                        // otherwise Resource.
                        tmpThumb.SourcePath = String.IsNullOrEmpty(thumbList[i].PresentMedia) ? thumbList[i].Resource : thumbList[i].PresentMedia;
                        // A failure while building one thumbnail is swallowed, so the remaining
                        // thumbnails are still built.
                        tmpThumb.CreateThumb();
                    }
                    catch
                    {

                    }

                }
            }
            else
            {
                imgFolder.Visibility = Visibility.Visible;
            }


        }
        /// <summary>
        /// Group node'da thumbı oluşturmak için thumbı ana node'dan alıp childlar arasında en fazla 4 medya ile sızıyor
        /// </summary>
        List<Node> GetThumbList(Node node)
        {
            List<Node> list = new List<Node>();
            List<Node> parents = Utility.ParentNodes(node);
            // A fresh Random is created on every call, recursive calls included.
            System.Random rnd = new Random();
            foreach (Node item in parents)
            {
                // A node qualifies if it is a media type or has a chosen preview of any type.
                if (item.Type == NodeType.Image || item.Type == NodeType.ImageURL || item.Type == NodeType.Video || item.Type == NodeType.VideoURL || !string.IsNullOrEmpty(item.PresentMedia))
                    list.Add(item);
                // Short of four, the member's own members are searched too.
                if (list.Count < 4)
                    list.AddRange(GetThumbList(item));
            }

            // The list can grow past four through recursion before it is trimmed here. Sorting by
            // random keys shuffles it, so with seven candidates, four are picked at random.
            return list.OrderBy(x => rnd.Next()).Take(4).ToList();
        }

        public override void IncreaseNode()
        {
            var dAnimation = (DoubleAnimation)TryFindResource("increaseAnimation");
            if (dAnimation != null)
            {
                // The target is 5 times Size, twice the resting size. OnAnimationStart fires at
                // once, and OnIncrease fires later through the Completed handler. Only Container
                // is animated, not wpThumbs.
                dAnimation.To = Size * 5;
                Container.BeginAnimation(WidthProperty, dAnimation);
                Container.BeginAnimation(HeightProperty, dAnimation);
                OnAnimationStart(null);
            }
        }
        public override void DecreaseNode()
        {
            var dAnimation = (DoubleAnimation)TryFindResource("decreaseAnimation");
            if (dAnimation != null)
            {
                // The target is 2.5 times Size, which returns the container to the resting size
                // set by the Size setter.
                dAnimation.To = Size * 2.5;
                Container.BeginAnimation(WidthProperty, dAnimation);
                Container.BeginAnimation(HeightProperty, dAnimation);
                OnAnimationStart(null);
            }
        }
        public void AddCompletedHandlers()
        {
            DoubleAnimation dAnimation = (DoubleAnimation)TryFindResource("increaseAnimation");
            // Each handler raises the matching event once the shared animation resource finishes.
            dAnimation.Completed += (sender, e) =>
                {
                    OnIncrease(null);
                };
            dAnimation = (DoubleAnimation)TryFindResource("decreaseAnimation");
            dAnimation.Completed += (sender, e) =>
            {
                OnDecrease(null);
            };
        }
        public override void DisplayNode()
        {
            base.DisplayNode();
            // All four slots are rebuilt, including any not placed in the panel by the last
            // CreateThumb.
            thumb1.CreateThumb();
            thumb2.CreateThumb();
            thumb3.CreateThumb();
            thumb4.CreateThumb();
        }
    }
}
