using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// Provides a view model binding implementation for a selection box.
    /// </summary>
    public class SelectionBoxViewModel : ObservableObject, ISelectionBoxViewModel
    {
        /// <summary>
        /// Creates a selection box view model with a graph used for retrieving objects under the selection box when committed.
        /// </summary>
        public SelectionBoxViewModel(IGraphViewModel graphViewModel)
        {
            GraphViewModel = graphViewModel;

            // The box starts hidden until a drag begins.
            IsActive = false;
        }

        /// <summary>The graph view model used for retrieving selectable objects to be selected.</summary>
        public IGraphViewModel GraphViewModel { get; private set; }

        /// <summary>Whether the selection box is visible and in use.</summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>The top-left corner of the selection box.</summary>
        public Vector StartCorner
        {
            get { return startCorner; }
            set
            {
                startCorner = value;
                SignalDimensionsChanged();
            }
        }

        /// <summary>The bottom-right corner of the selection box.</summary>
        public Vector EndCorner
        {
            get { return endCorner; }
            set
            {
                endCorner = value;
                SignalDimensionsChanged();
            }
        }

        private void SignalDimensionsChanged()
        {
            OnPropertyChanged("X");
            OnPropertyChanged("Y");
            OnPropertyChanged("Width");
            OnPropertyChanged("Height");
        }

        /// <summary>The left position of the selection box.</summary>
        public double X { get { return Math.Min(StartCorner.X, EndCorner.X); } }

        /// <summary>The top position of the selection box.</summary>
        public double Y { get { return Math.Min(StartCorner.Y, EndCorner.Y); } }

        /// <summary>The width of the selection box.</summary>
        public double Width { get { return Math.Abs(StartCorner.X - EndCorner.X); } }

        /// <summary>The height of the selection box.</summary>
        public double Height { get { return Math.Abs(StartCorner.Y - EndCorner.Y); } }

        /// <summary>The brush used for rendering the edge of the selection box.</summary>
        public Brush DashBrush { get { return SystemColors.ActiveBorderBrush; } }
        
        /// <summary>The brush to be used for rendering the body of the selection box.</summary>
        public Brush FillBrush
        {
            get
            {
                if (fillBrush == null)
                {
                    // Subtracting alpha 248 from the opaque highlight colour leaves alpha 7, a
                    // nearly transparent fill; the brush is built once and reused.
                    fillBrush = new SolidColorBrush(Color.Subtract(SystemColors.HighlightColor, Color.FromArgb(248, 0, 0, 0)));
                }

                return fillBrush;
            }
        }

        /// <summary>
        /// Performs a selection of all objects under the selection box. This operation may replace or append to the existing graph selection.
        /// </summary>
        public void SelectObjectsUnderBox(bool replaceSelection)
        {
            // If the user clicked with this tool and released immediately (width and height are zero) then we should clear the selection and do nothing else.
            if (Width == 0 || Height == 0)
            {
                GraphViewModel.ClearSelection();
                return;
            }

            if (replaceSelection)
            {
                GraphViewModel.ClearSelection();
            }

            var selectedObjects = new List<IInteractableObject>();
            var selectionRect = new Rect(X, Y, Width, Height);
            
            // Check all vertex positions first (because they're cheaper to check)
            foreach (INodeViewModel nodeViewModel in GraphViewModel.Vertices
                .Where(x => !x.IsHidden))
            {
                // A node is hit only when its X,Y point lies inside the box, not when its outline
                // merely overlaps it.
                if (selectionRect.Contains(new Point(nodeViewModel.X, nodeViewModel.Y)))
                {
                    selectedObjects.Add(nodeViewModel);
                }
            }

            // Then check all edge overlaps second (it's more expensive)
            foreach (ILinkViewModel linkViewModel in GraphViewModel.Edges
                .Where(x => !x.IsHidden))
            {
                var src = new Point(linkViewModel.Source.X, linkViewModel.Source.Y);
                var dst = new Point(linkViewModel.Target.X, linkViewModel.Target.Y);
                // The bounding rectangle of the link's end points; a link is picked when that
                // rectangle overlaps the box.
                var linkRect = new Rect(src, dst);

                // Note: BBox collision isn't great, but selection boxes are usually VERY small so we can ignore this minor issue.
                if (selectionRect.IntersectsWith(linkRect))
                {
                    selectedObjects.Add(linkViewModel);
                }
            }

            // Each object is selected with false, after the box has been fully tested, so
            // replacing is handled once by the earlier ClearSelection.
            selectedObjects.ForEach(x => x.Select(false));
        }

        #region Private Data Members

        private bool isActive;
        private Vector startCorner;
        private Vector endCorner;
        private Brush fillBrush;

        #endregion
    }
}
