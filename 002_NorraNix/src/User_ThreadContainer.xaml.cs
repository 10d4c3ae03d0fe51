/*
 * Shows a test's threads in an items control and scrolls a given thread into view; scrolling
 * depends on containers generated from the collection bound by SetItemsSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using static NorraNix.TestFramework;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_ThreadContainer.xaml
    /// </summary>
    public partial class User_ThreadContainer : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public User_ThreadContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the ItemsSource
        /// </summary>
        public void SetItemsSource(Test tst)
        {
            // A null test clears the binding, so the previous test's threads stop showing.
            if (tst != null)
                itemsControl1.ItemsSource = tst.TestThreads.Children;
            else
                itemsControl1.ItemsSource = null;
        }

        /// <summary>
        /// Bring a thread into view
        /// </summary>
        public void BringIntoView(TestThread thd)
        {
            // This is null when the thread isn't in the bound collection or has no generated
            // container yet; then nothing scrolls.
            FrameworkElement itemElement = itemsControl1.ItemContainerGenerator.ContainerFromItem(thd) as FrameworkElement;
            if (itemElement != null)
                itemElement.BringIntoView();
        }


        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            
        }
    }
}
