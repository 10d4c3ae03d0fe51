// Stand-in for Telerik RadControls' docking: split containers docked to the sides of a DockPanel,
// pane groups as tab controls, panes as tabs, and a layout of the selected panes saved and loaded
// as XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls.Docking
{
    public enum DockState
    {
        DockedLeft,
        DockedBottom,
        DockedRight,
        DockedTop,
        Floating
    }

    /// <summary>
    /// The panes a close is asked for; Handled keeps them open.
    /// </summary>
    public class StateChangeEventArgs : RoutedEventArgs
    {
        public StateChangeEventArgs(RoutedEvent routedEvent, object source, IEnumerable<RadPane> panes) : base(routedEvent, source)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The docking host: each split container docks to its InitialPosition, and the document host
    /// (or else the last container) fills the rest.
    /// </summary>
    public class RadDocking : DockPanel
    {
        public static readonly DependencyProperty SerializationTagProperty = DependencyProperty.RegisterAttached(
            "SerializationTag", typeof(string), typeof(RadDocking), new PropertyMetadata(null));

        public static readonly RoutedEvent PreviewCloseEvent = EventManager.RegisterRoutedEvent(
            "PreviewClose", RoutingStrategy.Direct, typeof(EventHandler<StateChangeEventArgs>), typeof(RadDocking));

        private UIElement documentHost;

        public event EventHandler<StateChangeEventArgs> PreviewClose
        {
            add { AddHandler(PreviewCloseEvent, value); }
            remove { RemoveHandler(PreviewCloseEvent, value); }
        }

        public static string GetSerializationTag(DependencyObject element)
        {
            return (string)element.GetValue(SerializationTagProperty);
        }

        public static void SetSerializationTag(DependencyObject element, string value)
        {
            element.SetValue(SerializationTagProperty, value);
        }

        public UIElement DocumentHost
        {
            get { return documentHost; }
            set
            {
                if (documentHost != null)
                {
                    Children.Remove(documentHost);
                }
                documentHost = value;
                if (IsInitialized && value != null)
                {
                    Children.Add(value);
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (documentHost != null && !Children.Contains(documentHost))
            {
                Children.Add(documentHost);
            }
        }

        /// <summary>
        /// Asks the PreviewClose handlers, then closes the pane unless one of them handled it.
        /// </summary>
        public bool ClosePane(RadPane pane)
        {
            StateChangeEventArgs args = new StateChangeEventArgs(PreviewCloseEvent, this, new[] { pane });
            RaiseEvent(args);
            if (args.Handled)
            {
                return false;
            }
            ItemsControl group = ItemsControl.ItemsControlFromItemContainer(pane);
            if (group != null)
            {
                group.Items.Remove(pane);
            }
            return true;
        }

        /// <summary>
        /// Writes which pane, by SerializationTag, each pane group shows.
        /// </summary>
        public void SaveLayout(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("RadDocking");
                foreach (RadPane pane in Panes(this))
                {
                    string tag = GetSerializationTag(pane);
                    if (tag != null)
                    {
                        writer.WriteStartElement("RadPane");
                        writer.WriteAttributeString("SerializationTag", tag);
                        writer.WriteAttributeString("IsSelected", pane.IsSelected ? "True" : "False");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Shows again the panes a saved layout had selected.
        /// </summary>
        public void LoadLayout(Stream stream)
        {
            Dictionary<string, RadPane> panes = new Dictionary<string, RadPane>();
            foreach (RadPane pane in Panes(this))
            {
                string tag = GetSerializationTag(pane);
                if (tag != null)
                {
                    panes[tag] = pane;
                }
            }
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
            {
                while (reader.ReadToFollowing("RadPane"))
                {
                    RadPane pane;
                    if (reader.GetAttribute("IsSelected") == "True" && panes.TryGetValue(reader.GetAttribute("SerializationTag") ?? string.Empty, out pane))
                    {
                        pane.IsSelected = true;
                    }
                }
            }
        }

        private static IEnumerable<RadPane> Panes(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                RadPane pane = child as RadPane;
                if (pane != null)
                {
                    yield return pane;
                }
                DependencyObject d = child as DependencyObject;
                if (d != null && pane == null)
                {
                    foreach (RadPane inner in Panes(d))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A docked area holding pane groups, one above the other.
    /// </summary>
    public class RadSplitContainer : ItemsControl
    {
        private DockState? initialPosition;

        public RadSplitContainer()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
        }

        /// <summary>
        /// The side of the docking host the container docks to, with a fixed width or height.
        /// </summary>
        public DockState? InitialPosition
        {
            get { return initialPosition; }
            set
            {
                initialPosition = value;
                switch (value)
                {
                    case DockState.DockedLeft:
                        DockPanel.SetDock(this, Dock.Left);
                        Width = 260;
                        break;
                    case DockState.DockedRight:
                        DockPanel.SetDock(this, Dock.Right);
                        Width = 260;
                        break;
                    case DockState.DockedTop:
                        DockPanel.SetDock(this, Dock.Top);
                        Height = 200;
                        break;
                    case DockState.DockedBottom:
                        DockPanel.SetDock(this, Dock.Bottom);
                        Height = 200;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A group of panes shown as tabs.
    /// </summary>
    public class RadPaneGroup : TabControl
    {
    }

    /// <summary>
    /// A pane: a tab with its header; closable ones close through RadDocking.ClosePane (middle click).
    /// </summary>
    public class RadPane : TabItem
    {
        public RadPane()
        {
            CanUserClose = true;
        }

        public bool CanUserClose { get; set; }
        public bool CanDockInDocumentHost { get; set; }
        public DataTemplate ContextMenuTemplate { get; set; }

        /// <summary>
        /// Panes of the stand-in always stay docked.
        /// </summary>
        public bool IsFloating
        {
            get { return false; }
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton == System.Windows.Input.MouseButton.Middle && CanUserClose)
            {
                RadDocking docking = this.ParentOfType<RadDocking>();
                if (docking != null)
                {
                    docking.ClosePane(this);
                    e.Handled = true;
                }
            }
        }
    }
}
