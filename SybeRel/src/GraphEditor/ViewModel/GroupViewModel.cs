using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.GraphEditor.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Holds a collection of nodes which can 
	/// be collapsed and expanded. Collapsed
	/// nodes are rendered as a single node.
	/// </summary>
	public class GroupViewModel : NodeViewModel, IGroupViewModel
	{
		private const double MovementTolerance = 0.0001;

		/// <summary>
		/// Empty default handlers let the events be raised with no subscribers.
		/// </summary>
		public event Action<IGroupViewModel> CollapseRequested = d => { };
		public event Action<IGroupViewModel> ExpandRequested = d => { };

		public const double DefaultWidth = 150.0;
		public const double DefaultHeight = 50.0;
		public const double PaddingX = 75.0;
		public const double PaddingY = 100.0;

		public ICommand ToggleExpandCollapseCommand { get; private set; }

		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}

			set
			{
				// The event fires on every set, even when the value does not change.
				this.isExpanded = value;
				if (isExpanded)
				{
					ExpandRequested(this);
				}
				else
				{
					CollapseRequested(this);
				}
				// Width and Height depend on IsExpanded, so they are re-announced here.
				OnPropertyChanged("IsExpanded");
				OnPropertyChanged("Width");
				OnPropertyChanged("Height");
			}
		}
		public override string FriendlyName
		{
			get
			{
				return ToFriendlyName(Name);
			}

			set
			{
				Name = ToName(value);
			}
		}

		public string Name 
		{
			get
			{
				return this.name;
			}

			private set
			{
				this.name = value;
				ChildNodeViewModelsInternal.ForEach(x => x.GroupName = value);
				OnPropertyChanged("FriendlyName");
			}
		}

		public override string GroupName {
			get { return String.Empty; }
			set { /* Parent group cannot have group name as it is the highest-level group */ }
		}
		public override double X
		{
			get
			{
				// Position is the average of the children, so a group with no children throws
				// here.
				return ChildNodeViewModelsInternal.Average(nm => nm.X);
			}
			set
			{
				// Every child moves by the same offset, so the average lands on the new value.
				// With children at 10 and 30 (average 20), setting 25 moves them to 15 and 35.
				double diff = value - X;
				// Moves smaller than the tolerance change no child and raise no event.
				if (diff < MovementTolerance && diff > -MovementTolerance)
				{
					return;
				}
				ChildNodeViewModelsInternal.ForEach(nm =>
				{
					nm.X = nm.X + diff;
				});
				OnXChanged(value);
			}
		}

		public override double Y
		{
			get
			{
				return ChildNodeViewModelsInternal.Average(nm => nm.Y);
			}
			set
			{
				double diff = value - Y;
				if (diff < MovementTolerance && diff > -MovementTolerance)
				{
					return;
				}
				ChildNodeViewModelsInternal.ForEach(nm =>
				{
					nm.Y = nm.Y + diff;
				});
				OnYChanged(value);
			}
		}

		public override double Width
		{
			get
			{
				if (IsExpanded)
				{
					// The span covers the children's outer edges, plus padding. With a child at 0
					// of width 100 and another at 200 of width 50, this is 225 - (-50) + 75 = 350.
					return (ChildNodeViewModelsInternal.Max(nm => nm.X + nm.Width / 2.0))
						- (ChildNodeViewModelsInternal.Min(nm => nm.X - nm.Width / 2.0))
						+ PaddingX;
				}
				else
				{
					return DefaultWidth;
				}
				
			}
		}

		public override double Height
		{
			get 
			{
				if (IsExpanded)
				{
					return (ChildNodeViewModelsInternal.Max(nm => nm.Y + nm.Height / 2.0))
						- (ChildNodeViewModelsInternal.Min(nm => nm.Y - nm.Height / 2.0))
						+ PaddingY;
				}
				else
				{
					return DefaultHeight;
				}
			}
		}

		public override bool IsDummy
		{
			get { return false; }
		}

		public override bool IsLinkable
		{
			get { return false; }
		}

		private bool isExpanded = true;
		private string name;

		private List<INodeViewModel> ChildNodeViewModelsInternal;

		public GroupViewModel(
			IEnumerable<INodeViewModel> childNodeViewModels,
			string name,
			ITransactionExecutor transactionExecutor,
			IInputProvider inputProvider)
			: base(null, transactionExecutor, inputProvider)
		{
			// The child list must exist before Name is set, because the Name setter pushes the
			// group name to every child.
			ChildNodeViewModelsInternal = new List<INodeViewModel>(childNodeViewModels);

			// Name must be set before FriendlyName, since ToName reads Name. A name without a dot
			// gets a fresh Guid prefix, giving "<guid>.<friendly>".
			Name = name;
			FriendlyName = ToFriendlyName(Name);
			ToggleExpandCollapseCommand = new RelayCommand(RequestToggleExpandCollapse);

			foreach (var childNode in ChildNodeViewModelsInternal)
			{
				childNode.XChanged += ChildNode_XChanged;
				childNode.YChanged += ChildNode_YChanged;
			}

			OnPropertyChanged("Width");
			OnPropertyChanged("Height");
		}

		public override void Dispose()
		{
			base.Dispose();

			// Unsubscribing stops the children from keeping a reference to this group.
			foreach (var childNode in ChildNodeViewModelsInternal)
			{
				childNode.XChanged -= ChildNode_XChanged;
				childNode.YChanged -= ChildNode_YChanged;
			}
		}

		public override string ToString()
		{
			return FriendlyName;
		}

		public override bool Equals(Object other)
		{
			if (!(other is GroupViewModel))
			{
				return false;
			}

			return String.Equals(Name, (other as GroupViewModel).Name);
		}

		/// <summary>
		/// Equal groups share a name, which a rename changes while the group is a vertex of the
		/// graph, so every group gives the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		/// <summary>
		/// Calls the rename group transaction.
		/// </summary>
		/// <param name="newFriendlyName"></param>
		protected override void ExecuteRenameTransaction(string newFriendlyName)
		{
			TransactionExecutor.RenameGroup(this, newFriendlyName);
		}

		/// <summary>
		/// This may not be too inefficient! XChanged is only raised when 
		/// the NodeViewModel is finished dragging, so now we need to update
		/// the group to update any connections.
		/// </summary>
		/// <param name="nodeViewModel"></param>
		/// <param name="xChange"></param>
		private void ChildNode_XChanged(INodeViewModel nodeViewModel, double xChange)
		{
			// The group's position and size derive from the children, so each child move
			// re-announces them.
			OnXChanged(X);
			OnPropertyChanged("Width");
		}

		/// <summary>
		/// This may not be too inefficient! XChanged is only raised when 
		/// the NodeViewModel is finished dragging, so now we need to update
		/// the group to update any connections.
		/// </summary>
		/// <param name="nodeViewModel"></param>
		/// <param name="yChange"></param>
		private void ChildNode_YChanged(INodeViewModel nodeViewModel, double yChange)
		{
			OnYChanged(Y);
			OnPropertyChanged("Height");
		}

		/// <summary>
		/// Everything after the first dot, so a friendly name may hold dots itself.
		/// </summary>
		private string ToFriendlyName(string name)
		{
			string[] splitName = name.Split(new[] { '.' }, 2);
			if (splitName.Count() > 1)
			{
				return splitName[1];
			}
			else
			{
				return name;
			}
		}
		private string ToName(string friendlyName)
		{
			if (!Name.Contains('.'))
			{
				return String.Format("{0}.{1}", Guid.NewGuid(), friendlyName);
			}
			else
			{
				// Renaming keeps the part before the first dot, so the group identity survives a
				// rename and only the friendly part changes.
				string groupIdentity = Name.Split('.')[0];
				return String.Format("{0}.{1}", groupIdentity, friendlyName);
			}
		}

		public void Collapse()
		{
			IsExpanded = false;
		}

		public void Expand()
		{
			IsExpanded = true;
		}

		private void RequestToggleExpandCollapse()
		{
			IsExpanded = !IsExpanded;
		}
	}
}
