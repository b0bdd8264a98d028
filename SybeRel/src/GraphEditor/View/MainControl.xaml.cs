/*
 * Connects the editor's main view to its view models. On each DataContext change it drops the
 * handlers on the previous graph and search view models and subscribes to the new ones. Those view
 * models can then ask the view to scroll to the selected node or to focus the search box. Mouse
 * events from the graph area and from each node or link element are passed on as commands of the
 * bound view model. Dispose detaches all of this.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GraphSharp.Controls;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.View
{
    /// <summary>
    /// Interaction logic for MainControl.xaml. Its DataContext is the MainControlViewModel, given
    /// once the editor view model holds its graph. The mouse events of the graph, its nodes and its
    /// links go to their view models' commands.
    /// </summary>
    public partial class MainControl : UserControl, IDisposable
    {
        /// <summary>
        /// Set only while the DataContext is a MainControlViewModel that has a graph, and null
        /// otherwise; UnhookViewModels reads null as "nothing hooked".
        /// </summary>
        private IGraphViewModel graphViewModel;
        private ISearchControlViewModel searchControlViewModel;

        public MainControl()
        {
            InitializeComponent();
            DataContextChanged += MainControl_DataContextChanged;
        }

        public void Dispose()
        {
            DataContextChanged -= MainControl_DataContextChanged;
            // Also unsubscribes from the view models, so their events stop holding this control.
            UnhookViewModels();
        }

        private void MainControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs first, so moving from one view model to another never leaves the old one's
            // handlers attached.
            UnhookViewModels();

            var viewModel = e.NewValue as MainControlViewModel;
            // A view model without a graph leaves both fields null, so nothing is subscribed.
            if (viewModel != null && viewModel.GraphViewModel != null)
            {
                graphViewModel = viewModel.GraphViewModel;
                searchControlViewModel = viewModel.SearchControlViewModel;
                graphViewModel.FocusOnSelectedRequested += GraphViewModel_FocusOnSelectedRequested;
                searchControlViewModel.FocusRequested += SearchControlViewModel_FocusRequested;
            }
        }

        private void UnhookViewModels()
        {
            if (graphViewModel != null)
            {
                graphViewModel.FocusOnSelectedRequested -= GraphViewModel_FocusOnSelectedRequested;
                // Both fields are assigned together above, so checking graphViewModel alone covers
                // this one.
                searchControlViewModel.FocusRequested -= SearchControlViewModel_FocusRequested;
                graphViewModel = null;
                searchControlViewModel = null;
            }
        }

        /// <summary>
        /// Scrolls the first selected node into view.
        /// </summary>
        private void GraphViewModel_FocusOnSelectedRequested()
        {
            // Only node view models are considered, so a selection of links alone scrolls nothing;
            // the layout may also return no control for the node.
            INodeViewModel node = graphViewModel.SelectedObjects.OfType<INodeViewModel>().FirstOrDefault();
            VertexControl vertexControl = node == null ? null : InnerGraphLayout.GetVertexControl(node);
            if (vertexControl != null)
            {
                vertexControl.BringIntoView();
            }
        }

        private void SearchControlViewModel_FocusRequested(ISearchControlViewModel searchControl)
        {
            SearchBox.Focus();
            SearchBox.SelectAll();
        }

        private void ScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps the key bindings working after the search box had the focus.
            Focus();
        }

        private void Graph_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (InnerGraphLayout.Graph != null)
            {
                // Until the layout has a graph, mouse events on it are dropped.
                InnerGraphLayout.Graph.MouseDownCommand.Execute(e);
            }
        }

        private void Graph_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (InnerGraphLayout.Graph != null)
            {
                InnerGraphLayout.Graph.MouseUpCommand.Execute(e);
            }
        }

        private void Graph_MouseMove(object sender, MouseEventArgs e)
        {
            if (InnerGraphLayout.Graph != null)
            {
                InnerGraphLayout.Graph.MouseMoveCommand.Execute(e);
            }
        }

        private static InteractableObject InteractableOf(object sender)
        {
            // The sender must be a FrameworkElement whose DataContext is an InteractableObject, or
            // the cast fails.
            return (InteractableObject)((FrameworkElement)sender).DataContext;
        }

        private void Interactable_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InteractableOf(sender).MouseDownCommand.Execute(e);
        }

        private void Interactable_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InteractableOf(sender).MouseUpCommand.Execute(e);
        }

        private void Interactable_MouseEnter(object sender, MouseEventArgs e)
        {
            InteractableOf(sender).MouseEnterCommand.Execute(e);
        }

        private void Interactable_MouseLeave(object sender, MouseEventArgs e)
        {
            InteractableOf(sender).MouseLeaveCommand.Execute(e);
        }

        private void Node_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((NodeViewModel)InteractableOf(sender)).RequestDragStartCommand.Execute(e);
        }

        private void RenameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var renameBox = (TextBox)sender;
            // Acts only when the box appears: focusing it and selecting all lets typing replace
            // the old name at once.
            if (renameBox.IsVisible)
            {
                renameBox.Focus();
                renameBox.SelectAll();
            }
        }

        /// <summary>
        /// The pending descriptions are not announced when the stack changes, so they are read
        /// again as the tool tip opens.
        /// </summary>
        private void UndoRedo_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            ((FrameworkElement)sender).GetBindingExpression(ToolTipProperty).UpdateTarget();
        }

        private void InnerGraphLayout_LayoutUpdated(object sender, EventArgs e)
        {
            // Negating the layout's top-left corner lines the overlay up with the graph; a TopLeft
            // of (-50, 20) gives an offset of (50, -20).
            OverlayOffset.X = -InnerGraphLayout.TopLeft.X;
            OverlayOffset.Y = -InnerGraphLayout.TopLeft.Y;
        }
    }
}
