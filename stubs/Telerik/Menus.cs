// Stand-in for Telerik RadControls: menus, context menus, themes and animation settings, on WPF's
// own Menu, MenuItem and ContextMenu.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Charting")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Docking")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows
{
    /// <summary>
    /// Arguments of the stand-in's routed events.
    /// </summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows;

    /// <summary>
    /// A menu bar: WPF's Menu.
    /// </summary>
    public class RadMenu : Menu
    {
    }

    /// <summary>
    /// A menu item whose Click carries RadRoutedEventArgs, raised after WPF's own click.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Direct, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        private bool isSeparator;

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// A separator item shows a line and cannot be clicked.
        /// </summary>
        public bool IsSeparator
        {
            get { return isSeparator; }
            set
            {
                isSeparator = value;
                if (value)
                {
                    Header = new Separator { MinWidth = 80 };
                    IsEnabled = false;
                    Focusable = false;
                }
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }

    /// <summary>
    /// A context menu, attached to any element through RadContextMenu.ContextMenu.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static new readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                element.ContextMenu = (ContextMenu)e.NewValue;
            }
        }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, through item containers (a submenu item lives in its
        /// parent's popup), logical parents and visual parents.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = ItemsControl.ItemsControlFromItemContainer(current);
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                if (parent == null && (current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(current);
                }
                T typed = parent as T;
                if (typed != null)
                {
                    return typed;
                }
                current = parent;
            }
            return null;
        }
    }

    /// <summary>
    /// A look for the controls; the stand-in keeps WPF's own look.
    /// </summary>
    public class Theme
    {
    }

    public class Office_BlackTheme : Theme { }
    public class Office_BlueTheme : Theme { }
    public class Office_SilverTheme : Theme { }
    public class SummerTheme : Theme { }
    public class VistaTheme : Theme { }
    public class Windows7Theme : Theme { }
    public class TransparentTheme : Theme { }
    public class Expression_DarkTheme : Theme { }

    public static class ThemeManager
    {
        /// <summary>
        /// The theme names, in menu order; the last is the default.
        /// </summary>
        public static readonly ReadOnlyCollection<string> StandardThemeNames = new ReadOnlyCollection<string>(new[]
        {
            "Expression_Dark", "Office_Black", "Office_Blue", "Office_Silver", "Summer", "Transparent", "Vista", "Windows7"
        });
    }

    public static class StyleManager
    {
        /// <summary>
        /// The theme the application asked for (looks only).
        /// </summary>
        public static Theme ApplicationTheme { get; set; }
    }
}

namespace Telerik.Windows.Controls.Animation
{
    /// <summary>
    /// Chooses animations for a control; the stand-in animates nothing.
    /// </summary>
    public class AnimationSelectorBase
    {
    }

    public static class AnimationManager
    {
        public static void SetAnimationSelector(DependencyObject element, AnimationSelectorBase selector)
        {
        }

        public static void SetIsAnimationEnabled(DependencyObject element, bool value)
        {
        }
    }
}
