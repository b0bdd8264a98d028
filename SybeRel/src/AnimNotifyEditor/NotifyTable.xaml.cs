/*
 * Shows an animation sequence's notifies in a sortable grid, with one column for each property
 * name the user has chosen to show. Setup attaches to a sequence, wraps each notify in a
 * decorator, builds the grid, and subscribes to changes in the notify collection and in each
 * property's string value. An edit made in one row's cell becomes a single EditFieldTransaction
 * that applies the same-named property to every selected row. Combining on the transaction stack
 * stops when the edited text box loses focus or its popup slider closes. Column choices are kept
 * in Settings.Default.DesiredPropertyNames, and the chosen sort survives each rebuild of the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
using JalraRia.SybeRel.Properties;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
	/// <summary>
	/// Interaction logic for NotifyTable.xaml
	/// </summary>
	public partial class NotifyTable : UserControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Supplies the TransactionStack used by every edit, snap and delete; of these methods,
		/// only the delete path checks it for null.
		/// </summary>
		public IAnimNotifyEditorControl ParentControl { get; set; }

		public ListView ListView
		{
			get { return notifyListView; }
		}
		public GridView GridView
		{
			get { return notifyListView.View as GridView; }
		}

		/// <summary>
		/// Replaced only by Setup and cleared by Dispose; the caches and event subscriptions below
		/// are all tied to whichever sequence it holds.
		/// </summary>
		public IAnimSequence AnimSequence { get; private set; }
		public IAnimPreviewer AnimPreviewer { get; set; }
		/// <summary>
		/// Wraps notifyListView; its Selection feeds ActualSelectedNotifies and the
		/// snap-to-playhead move.
		/// </summary>
		public NotifyTableItemSelector ItemSelector { get; private set; }
		public NotifyTableItemHighlighter ItemHighlighter { get; private set; }

		/// <summary>
		/// Determines if any of the notifies from the list are selected
		/// </summary>
		public bool AnyItemsSelected
		{
			get { return ListView.SelectedItems.Count > 0; }
		}

		public IAnimNotifyEditorContext EditorContext
		{
			get { return editorContext; }
			set
			{
				editorContext = value;
				AnimSequence = AnimSequence;		// trigger property changed notification
			}
		}

		/// <summary>
		/// A list of all available properties from the list of anim notifies
		/// </summary>
		public List<BaseObjectProperty> AvailableProperties
		{
			get
			{
				// Lazily built cache that Setup and AnimNotifies_CollectionChanged reset to null.
				// It holds one entry per property per notify, so names repeat. For example, two
				// notifies that each have Volume and Name give two Volume entries, and Name is
				// dropped.
				if (availableProperties == null)
				{
					availableProperties = new List<BaseObjectProperty>();
					if (AnimSequence != null)
					{
						foreach (IAnimNotify animNotify in AnimSequence.AnimNotifies)
						{
							foreach (BaseObjectProperty property in animNotify.ObjectProperties.Values)
							{
								// don't add name as a property because we already have the long/short name columns available
								if (string.Compare(property.Name, "name", /*ignoreCase=*/true) != 0)
								{
									availableProperties.Add(property);
								}
							}
						}
					}
				}

				return availableProperties;
			}
			private set
			{
				availableProperties = value;
			}
		}

		/// <summary>
		/// A list of the names of all supported properties that are shared between multiple notifies
		/// </summary>
		public List<string> SharedPropertyNames
		{
			// Groups by name across all entries, not by type, so two notifies of one type both
			// count. For example, names [Volume, Volume, Pitch] group to Volume×2 and Pitch×1,
			// which gives ["Volume"].
			get
			{
				// get all the names that are shared between 2 or more types
				IEnumerable<string> matchingNames = AvailableProperties.GroupBy(property => property.Name).
					Where(groupedByName => groupedByName.Count() > 1).
					Select(groupedByName => groupedByName.Key);

				return matchingNames.Distinct().ToList();
			}
		}

		/// <summary>
		/// Treats properties as equal when their names match, so Distinct keeps only the first
		/// property seen for each name.
		/// </summary>
		private class PropertyNameComparer : IEqualityComparer<BaseObjectProperty>
		{
			public bool Equals(BaseObjectProperty x, BaseObjectProperty y)
			{
				return x.Name == y.Name;
			}

			public int GetHashCode(BaseObjectProperty obj)
			{
				return obj.Name.GetHashCode();
			}
		}

		/// <summary>
		/// A read-only list of the available properties that have different names
		/// </summary>
		internal ReadOnlyCollection<BaseObjectProperty> AvailableDistinctProperties
		{
			get
			{
				// The first occurrence in AvailableProperties order wins, so the column built for
				// a name takes its type and metadata from the first notify that has it.
				return AvailableProperties.Distinct(new PropertyNameComparer()).ToList().AsReadOnly();
			}
		}

		public bool HasPropertyVisibility
		{
			// Reading this builds PropertyVisibilityItems if the cache is empty.
			get { return PropertyVisibilityItems.Count > 0; }
		}

		public List<IPropertyVisibilityItem> PropertyVisibilityItems
		{
			get
			{
				// Built lazily from AvailableProperties. The HashSet yields one type node per
				// distinct ActualTypeName, so two notifies of the same type don't produce two
				// nodes.
				if (propertyVisibilityItems == null)
				{
					propertyVisibilityItems = new List<IPropertyVisibilityItem>();
					HashSet<string> foundTypes = new HashSet<string>();

					AvailableProperties.ForEach(x => foundTypes.Add(x.ParentAnimNotify.ActualTypeName));
					foreach (string typeName in foundTypes)
					{
						PropertyVisibilityItem_Type visTreeTypeNode = new PropertyVisibilityItem_Type(typeName, this);
						if (visTreeTypeNode.Children.Count > 0)		// don't show empty types
						{
							propertyVisibilityItems.Add(visTreeTypeNode);
						}
					}

					IEnumerable<string> propertyNames = SharedPropertyNames;
					// A node with a null type name serves as the separator. It is appended only
					// when at least one property name appears more than once.
					if (propertyNames.Count() > 0)
					{
						// add a separator
						propertyVisibilityItems.Add(new PropertyVisibilityItem_Type(null, this));
					}
				}

				return propertyVisibilityItems;
			}
			set
			{
				// Setup and the collection handler assign null here. That empties the cache and
				// raises both notifications, so bindings re-read the getter, which rebuilds the
				// list from the current sequence.
				propertyVisibilityItems = value;
				NotifyPropertyChanged("PropertyVisibilityItems");
				NotifyPropertyChanged("HasPropertyVisibility");
			}
		}

		public ReadOnlyCollection<IAnimNotifyDecorator> DecoratedAnimNotifies { get; private set; }
		/// <summary>
		/// The public ReadOnlyCollection wraps this list rather than copying it, so changes show
		/// through. The wrapper raises no collection events of its own, so each change is followed
		/// by NotifyPropertyChanged("DecoratedAnimNotifies").
		/// </summary>
		private List<IAnimNotifyDecorator> DecoratedAnimNotifiesPrivate = new List<IAnimNotifyDecorator>();	// want a list so we can modify it on the fly nicely

		public NotifyTable()
		{
			InitializeComponent();

			// Created once and never replaced; only the wrapped list's contents change.
			DecoratedAnimNotifies = new ReadOnlyCollection<IAnimNotifyDecorator>(DecoratedAnimNotifiesPrivate);

			ItemSelector = new NotifyTableItemSelector(notifyListView);
			ItemHighlighter = new NotifyTableItemHighlighter();
		}

		public void Setup(IAnimSequence animSequence, IEnumerable<int> layerIDs)
		{
			// Copies the ids, so later changes to the caller's sequence don't reach this list.
			LayerIDs = new List<int>(layerIDs);

			// Must run before AnimSequence is replaced, because it walks the notifies of the
			// sequence that is still current.
			DeletePropertyChangedNotifications();

			if (AnimSequence != null)
			{
				AnimSequence.AnimNotifies.CollectionChanged -= AnimNotifies_CollectionChanged;
			}

			AnimSequence = animSequence;

			if (AnimSequence != null)
			{
				AnimSequence.AnimNotifies.CollectionChanged += AnimNotifies_CollectionChanged;
			}

			NotifyPropertyChanged("AnimSequence");

			CreateDecoratedAnimNotifies();
			// The caches are cleared before CreateGridView, so the columns come from the new
			// sequence's properties and not the old ones.
			AvailableProperties = null;
			PropertyVisibilityItems = null;
			CreateGridView();
		}

		public void Dispose()
		{
			// Undoes the subscriptions that Setup and CreateGridView made, in the same order Setup
			// uses.
			DeletePropertyChangedNotifications();
			if (AnimSequence != null)
			{
				AnimSequence.AnimNotifies.CollectionChanged -= AnimNotifies_CollectionChanged;
			}
			AnimSequence = null;
		}

		private void SnapToPlayhead(object sender, RoutedEventArgs e)
		{
			// Without a previewer the markers snap to time 0. The move is one undoable step.
			float snapTime = AnimPreviewer != null ? AnimPreviewer.CurrentTime : 0f;

			// Each selected notify is paired with its current time as the old value and snapTime
			// as the new one. For example, notifies at 0.2 and 0.5 with the playhead at 1.0 both
			// end up at 1.0, and undo restores 0.2 and 0.5.
			var notifies = ActualSelectedNotifies;
			ParentControl.TransactionStack.Do(new MoveNotifiesTransaction(notifies, notifies.Select(x => x.Time), notifies.Select(x => snapTime)));
		}

		private void CreateDecoratedAnimNotifies()
		{
			DecoratedAnimNotifiesPrivate.Clear();

			// With no sequence the list stays empty, but bindings are still told that it changed.
			if (AnimSequence == null)
			{
				NotifyPropertyChanged("DecoratedAnimNotifies");
				return;
			}

			AddDecoratedAnimNotifies(AnimSequence.AnimNotifies);
		}

		private void AddDecoratedAnimNotifies(IEnumerable<IAnimNotify> newNotifies)
		{
			var newDecorators = newNotifies.Select(x => CreateAnimNotifyDecorator(x));
			DecoratedAnimNotifiesPrivate.AddRange(newDecorators);
			NotifyPropertyChanged("DecoratedAnimNotifies");
		}

		private IAnimNotifyDecorator CreateAnimNotifyDecorator(IAnimNotify notify)
		{
			// The check is by interface, so conditional notifies get the conditional decorator and
			// all others get the plain one.
			if (notify is IAnimNotifyConditional)
			{
				return new AnimConditionalNotifyDecorator((IAnimNotifyConditional)notify);
			}
			else
			{
				return new AnimNotifyDecorator(notify);
			}
		}

		private void RemoveDecoratedAnimNotifies(IEnumerable<IAnimNotify> oldNotifies)
		{
			// Matches by the wrapped notify reference. The ToList call runs the query before any
			// removal, because removing from a List while a Where over it is being enumerated
			// throws.
			var notifiesToDelete = DecoratedAnimNotifiesPrivate.Where(x => oldNotifies.Contains(x.ActualNotify)).ToList();
			notifiesToDelete.ForEach(x => DecoratedAnimNotifiesPrivate.Remove(x));
			NotifyPropertyChanged("DecoratedAnimNotifies");
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void SetUpPropertyChangedNotifications()
		{
			// Called after each grid build and after notifies are added. It walks every notify,
			// not only the new ones.
			if (AnimSequence == null)
			{
				return;
			}

			foreach (IAnimNotify animNotify in AnimSequence.AnimNotifies)
			{
				foreach (BaseObjectProperty property in animNotify.ObjectProperties.Values)
				{
					// Once per property, however often the grid is built.
					property.StringValueChanged -= OnStringValueChanged;
					property.StringValueChanged += OnStringValueChanged;
				}
			}
		}

		private void DeletePropertyChangedNotifications()
		{
			// Walks the current sequence, so callers must run it before AnimSequence changes.
			if (AnimSequence == null)
			{
				return;
			}

			foreach (IAnimNotify animNotify in AnimSequence.AnimNotifies)
			{
				foreach (BaseObjectProperty property in animNotify.ObjectProperties.Values)
				{
					property.StringValueChanged -= OnStringValueChanged;
				}
			}
		}

		private void AnimNotifies_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The caches are cleared first so that UpdateGridViewColumns sees the properties of
			// the changed collection. Add and Remove update in place; any other action, such as
			// Reset, Replace or Move, rebuilds the decorators and the whole grid.
			AvailableProperties = null;
			PropertyVisibilityItems = null;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddDecoratedAnimNotifies(e.NewItems.OfType<IAnimNotify>());
					SetUpPropertyChangedNotifications();
					UpdateGridViewColumns();
					break;

				case NotifyCollectionChangedAction.Remove:
					RemoveDecoratedAnimNotifies(e.OldItems.OfType<IAnimNotify>());
					UpdateGridViewColumns();
					break;

				default:
					CreateDecoratedAnimNotifies();
					CreateGridView();
					break;
			}

			// Re-applies the active sort descriptions so added rows take their sorted position.
			RefreshView();
		}

		private void RefreshView()
		{
			// refresh the list, or sorting will not be retained
			ICollectionView view = CollectionViewSource.GetDefaultView(notifyListView.ItemsSource);
			// GetDefaultView returns null when ItemsSource is null, for example before the XAML
			// binding is in place.
			if (view != null)
			{
				view.Refresh();
			}
		}


		private List<int> LayerIDs;
		private IAnimNotifyEditorContext editorContext;
		private List<BaseObjectProperty> availableProperties;
		public List<IPropertyVisibilityItem> propertyVisibilityItems;

		private IAnimNotifyDecorator decoratorBeingChanged = null;
		/// <summary>
		/// Holds the decorator whose cell is being edited through a focused text box or an open
		/// popup slider. It lets OnStringValueChanged accept that decorator's property changes even
		/// when focus and mouse capture are outside this control, and it is cleared by the matching
		/// focus-loss or close handler.
		/// </summary>
		private IAnimNotifyDecorator DecoratorBeingChanged
		{
			get { return decoratorBeingChanged; }
			set { decoratorBeingChanged = value; }
		}

		private void HandlePopupOpened(object sender, RoutedEventArgs args)
		{
			// Registered on PopupSliderTrigger cells by GetCellDataTemplate.
			PopupSliderTrigger trigger = sender as PopupSliderTrigger;
			if (trigger == null)
			{
				return;
			}

			if (trigger.BoundDecorator == null)
			{
				return;
			}

			DecoratorBeingChanged = trigger.BoundDecorator;
		}

		private void HandlePopupClosed(object sender, RoutedEventArgs args)
		{
			PopupSliderTrigger trigger = sender as PopupSliderTrigger;
			if (trigger == null)
			{
				return;
			}

			// Only the popup belonging to the tracked decorator ends the edit, so a close from
			// another row does not cut short combining for the current one.
			if (trigger.BoundDecorator == null || trigger.BoundDecorator != DecoratorBeingChanged)
			{
				return;
			}

			DecoratorBeingChanged = null;
			ParentControl.TransactionStack.StopCombining();
		}

		private void NotifyListView_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Only text boxes whose DataContext is a decorator, meaning the cell editors, start
			// tracking.
			TextBox textBox = e.NewFocus as TextBox;
			if (textBox == null)
			{
				return;
			}

			IAnimNotifyDecorator decorator = textBox.DataContext as IAnimNotifyDecorator;
			if (decorator == null)
			{
				return;
			}

			DecoratorBeingChanged = decorator;

			// select the item, if it's not selected already
			if (!decorator.IsSelected)
			{
				// Editing an unselected row selects it through ItemSelector, so the edit goes to
				// what the grid shows as selected.
				ItemSelector.SetSelection(decorator.ActualNotify);
			}
		}

		private void NotifyListView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			TextBox textBox = e.OldFocus as TextBox;
			if (textBox == null)
			{
				return;
			}

			IAnimNotifyDecorator decorator = textBox.DataContext as IAnimNotifyDecorator;
			// Same rule as HandlePopupClosed: focus leaving an untracked text box leaves the
			// current edit open.
			if (decorator == null || decorator != DecoratorBeingChanged)
			{
				return;
			}

			DecoratorBeingChanged = null;
			ParentControl.TransactionStack.StopCombining();
		}

		private void OnStringValueChanged(BaseObjectProperty property, string oldValue, string newValue)
		{
			// Changes are accepted when focus or mouse capture is inside this control, or when the
			// property belongs to the decorator being edited; all other string changes are ignored
			// here.
			if (!IsKeyboardFocusWithin &&
				!IsMouseCaptureWithin &&
				(DecoratorBeingChanged == null || !DecoratorBeingChanged.ActualNotify.ObjectProperties.Values.Contains(property)))
			{
				return;
			}

			// Changes raised while the stack is already running a transaction are not turned into
			// a new one.
			if (ParentControl.TransactionStack.IsInTransaction)
			{
				return;
			}


			UpdateAllSelectedItems(property, oldValue, newValue);
		}

		private void UpdateAllSelectedItems(BaseObjectProperty property, string oldValue, string newValue)
		{
			var animNotify = property.ParentAnimNotify;

			// The edited property goes first with the value it had before the edit, since its
			// StringValue already holds newValue. For example, changing row A's Volume from 0.5 to
			// 0.8, with B at 0.3 also selected, gives targets [A, B], old values ["0.5", "0.3"]
			// and new value "0.8".
			List<BaseObjectProperty> targetProperties = new List<BaseObjectProperty> { property };
			List<string> oldValues = new List<string> { oldValue };

			foreach (IAnimNotifyDecorator decorator in notifyListView.SelectedItems.OfType<IAnimNotifyDecorator>())
			{
				BaseObjectProperty selectedProperty = decorator.ObjectProperties[property.Name];
				// Skipped because it is already first in the list with its pre-edit value.
				if (selectedProperty != property)
				{
					targetProperties.Add(selectedProperty);
					oldValues.Add(selectedProperty.StringValue);
				}
			}

			var transaction = new EditFieldTransaction(targetProperties, oldValues, newValue);
			ParentControl.TransactionStack.Do(transaction);
		}

		public ReadOnlyCollection<IAnimNotify> ActualSelectedNotifies
		{
			get
			{
				// Returns a snapshot, so later selection changes don't alter a list already handed
				// out.
				return ItemSelector.Selection.Select(x => x.ActualNotify).ToList().AsReadOnly();
			}
		}

		internal void OnColumnVisibilityChanged()
		{
			// The list is rebuilt from scratch using ShortName, and every name is shared across
			// types. A name shown under any type therefore makes its one column visible, even if
			// it is hidden under another type.
			Settings.Default.DesiredPropertyNames.Clear();
			foreach (IPropertyVisibilityItem visTreeTypeNode in PropertyVisibilityItems)
			{
				foreach (IPropertyVisibilityItem visTreeProperty in (visTreeTypeNode as PropertyVisibilityItem_Type).Children)
				{
					if (visTreeProperty.IsVisible && !Settings.Default.DesiredPropertyNames.Contains(visTreeProperty.ShortName))
					{
						Settings.Default.DesiredPropertyNames.Add(visTreeProperty.ShortName);
					}
				}
			}
			Settings.Default.Save();

			NotifyPropertyChanged("PropertyVisibilityItems");
			CreateGridView();
		}

		/// <summary>
		/// Order matters: the Type column is added first, then the property columns, and only then
		/// is the view assigned. After that come the highlighter, the value handlers, auto-size,
		/// and finally a sort by the remembered column, which defaults to Time ascending on the
		/// first build.
		/// </summary>
		private void CreateGridView()
		{
			notifyListView.View = null;
			if (AnimSequence == null)
			{
				return;
			}

			GridView gridView = new GridView();

			AddTypeColumn(gridView);
			UpdateGridViewColumns(gridView);

			notifyListView.View = gridView;

			ItemHighlighter.SetView(notifyListView, gridView);

			SetUpPropertyChangedNotifications();

			ForceGridViewColumnsAutoSize(gridView);

			// sort the list, by time ascending unless a sort was already chosen
			Sort(CurrentSortBy ?? "Time", CurrentSortDirection ?? ListSortDirection.Ascending);
		}

		private void UpdateGridViewColumns()
		{
			GridView gridView = notifyListView.View as GridView;
			if (gridView == null)
			{
				return;
			}

			UpdateGridViewColumns(gridView);
		}

		/// <summary>
		/// Columns are matched by header string. Missing wanted columns are appended at the end and
		/// unwanted ones removed, while existing columns keep their position and width.
		/// </summary>
		private void UpdateGridViewColumns(GridView gridView)
		{
			foreach (BaseObjectProperty property in AvailableDistinctProperties)
			{
				bool shouldBeVisible = Settings.Default.DesiredPropertyNames.Contains(property.Name);
				GridViewColumn column = gridView.Columns.FirstOrDefault(x => (string)x.Header == property.Name);

				if (shouldBeVisible && column == null)
				{
					AddPropertyColumn(property, gridView);
				}
				else if (!shouldBeVisible && column != null)
				{
					gridView.Columns.Remove(column);
				}
			}
		}

		private void AddTypeColumn(GridView gridView)
		{
			// Each cell is a StackPanel coloured by TypeColor and holding a 14×14 type icon with
			// the type name as its tooltip. These bindings are OneTime, so they are not refreshed
			// later.
			DataTemplate cellTemplate = new DataTemplate();
			cellTemplate.VisualTree = new FrameworkElementFactory(typeof(StackPanel));
			Binding colorBinding = new Binding("TypeColor");
			colorBinding.Converter = new ColorToSolidColorBrushConverter();
			cellTemplate.VisualTree.SetBinding(Panel.BackgroundProperty, colorBinding);

			FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(Image));
			cellTemplate.VisualTree.AppendChild(imageFactory);
			imageFactory.SetBinding(Image.SourceProperty, new Binding("DisplayOptions.ImageSource") { Mode = BindingMode.OneTime});
			imageFactory.SetBinding(FrameworkElement.ToolTipProperty, new Binding("ActualTypeName") { Mode = BindingMode.OneTime });
			imageFactory.SetValue(FrameworkElement.WidthProperty, 14.0);
			imageFactory.SetValue(FrameworkElement.HeightProperty, 14.0);

			GridViewColumn column = new GridViewColumn();
			column.Header = "Type";
			column.CellTemplate = cellTemplate;
			gridView.Columns.Add(column);
		}

		public BitmapCacheOption OnLoadCacheOption
		{
			// by default images are lazily loaded, which can make them not display in our grid view
			get { return BitmapCacheOption.OnLoad; }
		}

		private void AddPropertyColumn(BaseObjectProperty property, GridView gridView)
		{
			// cell template
			DataTemplate cellTemplate = GetCellDataTemplate(property);

			// adjust the template so it only shows for the appropriate type
			Binding isEnabledBinding = new Binding(string.Format("ObjectProperties[{0}].IsEnabled", property.Name));
			// BooleanToVisibilityConverter turns a false IsEnabled into Collapsed, so a notify
			// whose property is disabled shows an empty cell in that column.
			isEnabledBinding.Converter = new BooleanToVisibilityConverter();
			cellTemplate.VisualTree.SetBinding(FrameworkElement.VisibilityProperty, isEnabledBinding);

			Binding tooltipBinding = new Binding(string.Format("ObjectProperties[{0}].StringValue", property.Name));
			cellTemplate.VisualTree.SetBinding(FrameworkElement.ToolTipProperty, tooltipBinding);

			GridViewColumn column = new GridViewColumn();
			column.Header = property.Name;
			column.HeaderTemplate = GetHeaderTemplate(property.Name);
			column.CellTemplate = cellTemplate;
			// After CreateGridView, ForceGridViewColumnsAutoSize turns this into auto width.
			// Columns added later through the collection-change path keep 120.
			column.Width = 120.0;
			gridView.Columns.Add(column);
		}

		private DataTemplate GetHeaderTemplate(string propertyName)
		{
			DataTemplate headerTemplate = new DataTemplate();
			headerTemplate.VisualTree = new FrameworkElementFactory(typeof(TextBlock));
			headerTemplate.VisualTree.SetValue(TextBlock.TextProperty, propertyName);
			headerTemplate.VisualTree.SetValue(TextBlock.PaddingProperty, new Thickness(5, 0, 5, 0));
			headerTemplate.VisualTree.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			return headerTemplate;
		}

		private DataTemplate GetCellDataTemplate(BaseObjectProperty property)
		{
			IDataTemplateProvider provider = null;
			// Indexer path into the decorator's ObjectProperties, for example
			// "ObjectProperties[Volume]" for a property named Volume.
			string bindingPath = string.Format("ObjectProperties[{0}]", property.Name);

			// The value type is checked before IsEditable, so bool, float and int properties get
			// their typed editor whether or not they are editable. Only other types fall back to
			// the read-only template.
			if (property.TypeRepresented == typeof(bool))
			{
				provider = new BoolDataTemplateProvider(bindingPath, property.MetaData);
			}
			else if(property.TypeRepresented == typeof(float))
			{
				provider = new FloatDataTemplateProvider(bindingPath, property.MetaData);
			}
			else if (property.TypeRepresented == typeof(int))
			{
				provider = new IntDataTemplateProvider(bindingPath, property.MetaData);
			}
			else if (!property.IsEditable)
			{
				provider = new ReadOnlyDataTemplateProvider(bindingPath, property.MetaData);
			}
			else
			{
				provider = new DefaultDataTemplateProvider(bindingPath, property.MetaData);
			}

			DataTemplate template = provider.GetDataTemplate();

			// special case for popup sliders: track which decorator is being changed while the popup is open
			if (template.VisualTree.Type == typeof(PopupSliderTrigger))
			{
				// Popup sliders don't move keyboard focus into a text box, so the popup's open and
				// close events take the place of the focus handlers for tracking
				// DecoratorBeingChanged.
				template.VisualTree.AddHandler(PopupSliderTrigger.PopupOpenedEvent, new RoutedEventHandler(HandlePopupOpened));
				template.VisualTree.AddHandler(PopupSliderTrigger.PopupClosedEvent, new RoutedEventHandler(HandlePopupClosed));
			}

			return template;
		}

		private void ForceGridViewColumnsAutoSize(GridView gridView)
		{
			// forces the list to fit to contents
			foreach (GridViewColumn column in gridView.Columns)
			{
				// A GridViewColumn re-measures only when its Width actually changes. Assigning NaN
				// to a column that is already NaN does nothing, so it is set to 1 first to force
				// the change.
				if (double.IsNaN(column.Width))
				{
					column.Width = 1;
				}
				column.Width = double.NaN;
			}
		}

		/// <summary>
		/// State for toggling the direction on header clicks, kept apart from CurrentSortBy. Header
		/// objects are new after a grid rebuild, so the first click on a rebuilt grid always sorts
		/// ascending.
		/// </summary>
		GridViewColumnHeader lastHeader;
		ListSortDirection lastDirection;

		private void GridViewColumnHeader_Clicked(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
			if (headerClicked == null || headerClicked.Role == GridViewColumnHeaderRole.Padding)
			{
				return;
			}

			ListSortDirection direction;

			// clicking on a different column just uses ascending, not off the back of previous direction
			if (headerClicked == lastHeader)
			{
				direction = (lastDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
			}
			else
			{
				direction = ListSortDirection.Ascending;
			}

			try
			{
				// If Sort throws, the click is left unhandled and the remembered header and
				// direction stay unchanged.
				Sort(headerClicked.Column.Header.ToString(), direction);
			}
			catch (Exception)
			{
				return;
			}

			lastHeader = headerClicked;
			lastDirection = direction;
			e.Handled = true;
		}

		private string ConvertColumnHeaderToSortDescriptionName(string columnHeader)
		{
			// Only the Type column maps to a property on the decorator; every other header, for
			// example "Time", becomes "ObjectProperties[Time].StringValue".
			if (string.Compare(columnHeader, "type", /*ignoreCase=*/true) == 0)
			{
				return "ActualTypeName";	// special case 'type' column maps to 'ActualTypeName's
			}

			return string.Format("ObjectProperties[{0}].StringValue", columnHeader);
		}

		private string CurrentSortBy { get; set; }
		private ListSortDirection? CurrentSortDirection { get; set; }

		private void Sort(string sortBy, ListSortDirection direction)
		{
			ICollectionView dataView = CollectionViewSource.GetDefaultView(notifyListView.ItemsSource);

			// sort the list
			dataView.SortDescriptions.Clear();

			// Stored before the sort is applied so CreateGridView can re-apply it after the next
			// rebuild. Only one sort description is active at a time.
			CurrentSortBy = sortBy;
			CurrentSortDirection = direction;
			SortDescription sortDescription = new SortDescription(ConvertColumnHeaderToSortDescriptionName(CurrentSortBy), (ListSortDirection)CurrentSortDirection);
			dataView.SortDescriptions.Add(sortDescription);

			dataView.Refresh();
		}

		public void DeleteSelectedNotifies()
		{
			DeleteSelectedNotifies(false);
		}

		public void DeleteSelectedNotifiesSilently()
		{
			DeleteSelectedNotifies(true);
		}

		private void DeleteSelectedNotifies(bool silent)
		{
			// Without a sequence, a parent or bound items there is nothing to delete, and the
			// method returns before asking the user anything.
			if (AnimSequence == null || ParentControl == null || notifyListView.ItemsSource == null)
			{
				return;
			}

			if (!silent)
			{
				if (!Utils.UserConfirmRemoveNotifies())
				{
					return;
				}
			}

			// Takes the rows selected in the ListView, wraps their notifies, and deletes them as
			// one undoable transaction.
			IEnumerable<IAnimNotify> selectedNotifies = notifyListView.SelectedItems.OfType<IAnimNotifyDecorator>().Select(x => x.ActualNotify);
			DeleteNotifiesTransaction transaction = new DeleteNotifiesTransaction(ParentControl, AnimSequence, selectedNotifies);
			ParentControl.TransactionStack.Do(transaction);
		}

		/// <summary>
		/// Occurs the mouse enters a list-view item row
		/// </summary>
		/// <param name="sender">The ListViewItem</param>
		/// <param name="e">Irrelevant</param>
		private void ListViewItem_MouseEnter(object sender, EventArgs e)
		{
			// Rows without a decorator as their Content are ignored.
			IAnimNotifyDecorator decorator = FindDecorator(sender);
			if (decorator == null)
			{
				return;
			}

			ItemHighlighter.Highlighted = decorator.ActualNotify;
		}

		/// <summary>
		/// Occurs when the mouse leaves a list-view item row
		/// </summary>
		/// <param name="sender">The ListViewItem</param>
		/// <param name="e">Irrelevant</param>
		private void ListViewItem_MouseLeave(object sender, EventArgs e)
		{
			IAnimNotifyDecorator decorator = FindDecorator(sender);
			if (decorator == null)
			{
				return;
			}

			// Only clears the highlight if it still points at this row, so a leave that arrives
			// after the next row's enter doesn't wipe the new highlight.
			if (ItemHighlighter.Highlighted == decorator.ActualNotify)
			{
				ItemHighlighter.Highlighted = null;
			}
		}

		/// <summary>
		/// Occurs when mouse button is down on a list-view item row
		/// </summary>
		/// <param name="sender">The ListViewItem</param>
		/// <param name="e">The routed arguments</param>
		private void ListViewItem_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is System.Windows.Controls.Border)	// clicked on the item's border, probably the one when it's selected: used mainly for dragging, don't handle
			{
				return;
			}

			// With Ctrl, the row is toggled and the event is marked handled so the ListView's own
			// click handling doesn't replace the selection.
			bool ctrlDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			bool shiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

			ListViewItem item = sender as ListViewItem;
			if (ctrlDown)
			{
				e.Handled = true;
			}

			if (ctrlDown)
			{
				item.IsSelected = !item.IsSelected;
			}
			else if (shiftDown && ListView.SelectedIndex != -1)
			{
				// The anchor is SelectedIndex, the first selected row. For example, with row 2 as
				// anchor and a Shift-click on row 5, rows 2 to 5 are selected while earlier
				// selections stay. The event is not marked handled, so the ListView also processes
				// the click.
				int anchor = ListView.SelectedIndex;
				int targetIndex = ListView.ItemContainerGenerator.IndexFromContainer(item);
				if (anchor == targetIndex || targetIndex == -1)
				{
					return;
				}

				bool selectingDown = anchor < targetIndex;
				if (selectingDown)
				{
					for (int index = anchor; index <= targetIndex; ++index)
					{
						(ListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem).IsSelected = true;
					}
				}
				else
				{
					for (int index = anchor; index >= targetIndex; --index)
					{
						(ListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem).IsSelected = true;
					}
				}
			}
			else
			{
				if (!AnyItemsSelected)
				{
					// this allows for the drag+drop to take place if they've performed a multiple mouse-down
					ListView.SelectedItems.Clear();
					// Only when nothing is selected is the row selected here; otherwise pressing
					// on an already selected row keeps the multi-selection intact for dragging.
					item.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Occurs when mouse button double-clicks on a list-view item row
		/// </summary>
		/// <param name="sender">The ListViewItem</param>
		/// <param name="e">The routed arguments</param>
		private void ListViewItem_MouseDoubleClick(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is System.Windows.Controls.Border)	// clicked on the item's border, probably the one when it's selected: don't show window
			{
				return;
			}

			// Runs the routed command with the parent control as its target.
			AnimNotifyEditorControl.ShowPropertiesWindow.Execute(null, ParentControl as AnimNotifyEditorControl);
		}

		private IAnimNotifyDecorator FindDecorator(object sender)
		{
			ListViewItem item = sender as ListViewItem;
			if (item == null)
			{
				return null;
			}

			return item.Content as IAnimNotifyDecorator;
		}

		private void NotifyListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Lets bindings that depend on AnyItemsSelected update; scrolling goes to the last row
			// added to the selection.
			NotifyPropertyChanged("AnyItemsSelected");

			if (e.AddedItems.Count > 0)
			{
				ListView.ScrollIntoView(e.AddedItems[e.AddedItems.Count - 1]);
			}
		}

		// for converting the type colour which is stored as 
		// a System.Windows.Media.Color into a .Brush
		private class ColorToSolidColorBrushConverter : IValueConverter
		{
			/// <summary>
			/// Builds a new brush on each conversion for the Type column background; ConvertBack
			/// reads the colour back out of the brush.
			/// </summary>
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return new SolidColorBrush((Color)value);
			}

			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return (value as SolidColorBrush).Color;
			}
		}
	}
}
