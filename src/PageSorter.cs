/*
 * Shows the host's document as a vertical stack of tiles: a header per group, followed by that
 * group's pages. A Groups model is kept in step with the host's change notifications. Any model
 * edit rebuilds every tile and hands the tiles to the virtualization helper. The helper reports
 * pages entering or leaving view, so thumbnails are fetched and released on demand. Selection,
 * title editing, the context menu, shortcuts and drag-and-drop all act through the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using libPageSorter2.DataTypes;
using libPageSorter2.Localization;
using static libPageSorter2.Localization.StringId;
using Page = libPageSorter2.DataTypes.Page;

namespace libPageSorter2
{
	/// <summary>
	/// The sorter panel: a header per group and a tile per page, in step with the host's document.
	/// </summary>
	public class PageSorter : UserControl, IPageSorter, IVirtualizationEventListener
	{
		private delegate bool DragCall(IntPtr dataObject, long keyState, int x, int y, out long effect);

		private const double thumbnailWidth = 160;
		private const double margin = 4;
		private readonly IPageSorterContext context;
		private readonly ScrollViewer scrollViewer = new();
		private readonly StackPanel panel = new();
		private readonly ItemsVirtualizationHelper helper;
		private readonly Groups groups = new();
		/// <summary>
		/// Thumbnails currently shown; a key here means the page's image is loaded and need not be
		/// fetched again.
		/// </summary>
		private readonly Dictionary<PageId, BitmapSource> thumbnails = new();
		private readonly ContextMenu menu = new();
		private List<PageId> selection = new();
		private Dictionary<StringId, string> strings = new();
		private TextBox editor;
		private Border dragItem;
		private Point dragStart;

		public PageSorter(IPageSorterContext context)
		{
			this.context = context;
			scrollViewer.Content = panel;
			Content = scrollViewer;
			AllowDrop = true;
			helper = new ItemsVirtualizationHelper(scrollViewer, panel, this);
			// The helper raises ThumbnailUpdated when OnPageVisible asks for a thumbnail, and
			// UpdateThumbnail then fetches it.
			helper.Register((ThumbnailUpdated)UpdateThumbnail);
			helper.Register((LayoutUpdateCompleted)context.UpdateHostedWindowWidth);
			// Every structural model edit triggers a full rebuild, so a batch of n edits rebuilds
			// n times.
			groups.ItemChanged += (sender, e) => Rebuild();
			DragEnter += (sender, e) => Drag(e, context.DragEnter);
			DragOver += (sender, e) => Drag(e, context.DragOver);
			Drop += (sender, e) => Drag(e, context.Drop);
			DragLeave += (sender, e) => context.DragLeave();
		}

		public IItemsVirtualizationHelper VirtualizationHelper => helper;

		/// <summary>
		/// Because Rebuild adds tiles in group order and then page order, a page's index in
		/// Items&lt;Page&gt;() equals its position in GetSortedPageIds.
		/// </summary>
		private List<Border> Items<T>() => panel.Children.OfType<Border>().Where(item => item.Tag is T).ToList();

		public void SetSize(int cx, int cy)
		{
			Width = cx;
			Height = cy;
		}

		public void SetStrings(Dictionary<StringId, string> dictionary) => strings = dictionary;

		public List<PageId> GetSortedPageIdsByIndex() => groups.GetSortedPageIds();

		public int GetCount() => groups.Sum(group => group.Pages.Count);

		public GroupId GetGroupIdByIndex(int groupIndex) => groups[groupIndex].Id;

		public int GetMinimumWidth() => (int)(thumbnailWidth + 2 * margin + SystemParameters.VerticalScrollBarWidth);

		public void OnDocumentChanged()
		{
			groups.Clear();
			context.Update(groups);
			Rebuild();
		}

		public void OnPagesAdded(List<PageId> pageIds)
		{
			// Pairs each new page with every group where its index lookup is non-negative, and
			// sorts by index so lower positions are filled first. For pages at 1 and 3 of one
			// group, 1 is inserted before 3, so each index is valid when it is used.
			var inserts = from page in context.GetPages(pageIds)
				from owner in groups
				let index = context.GetPageIndexInGroup(page.Id, owner.Id)
				where index >= 0
				orderby index
				select (owner.Id, index, page);
			// ToList finishes all index lookups before the first insert; each insert then triggers
			// its own rebuild.
			foreach (var (groupId, index, page) in inserts.ToList())
			{
				groups.InsertPage(groupId, index, page);
			}
		}

		/// <summary>
		/// Removes the highest indices first, so earlier removals never shift the ones still
		/// pending: indices 1 and 3 remove 3, then 1.
		/// </summary>
		public void OnPagesDeleted(List<Tuple<PageId, GroupId, uint>> deleteRecords) => deleteRecords.OrderByDescending(record => record.Item3).ToList().ForEach(record => groups.RemovePage(record.Item2, record.Item3));

		public void OnGroupAdded(GroupId groupId, int index) => groups.InsertGroup(index, context.GetGroup(groupId));

		public void OnGroupDeleted(GroupId groupId, int index) => groups.RemoveGroup(index);

		public void OnGroupReordered(GroupId groupId, int oldIndex, int newIndex) => groups.MoveGroup(oldIndex, newIndex);

		public void OnPagesReordered(PageId pageId, GroupId oldGroupId, uint oldIndex, GroupId newGroupId, uint newIndex) => groups.MovePage(oldGroupId, oldIndex, newGroupId, newIndex);

		/// <summary>
		/// Title changes bypass Changed, so only the label is updated, through OnTitleChanged, with
		/// no full rebuild.
		/// </summary>
		public void OnPageRenamed(PageId pageId, string oldTitle, string newTitle) => groups.FindPage(pageId).Title = newTitle;

		public void OnGroupRenamed(GroupId groupId, string oldTitle, string newTitle) => groups.FindGroup(groupId).Title = newTitle;

		private void Rebuild()
		{
			List<FrameworkElement> items = new();
			foreach (Group group in groups)
			{
				group.PropertyChanged -= OnTitleChanged;
				group.PropertyChanged += OnTitleChanged;
				items.Add(Item(group, group.Title, null));
				foreach (Page page in group.Pages)
				{
					page.PropertyChanged -= OnTitleChanged;
					page.PropertyChanged += OnTitleChanged;
					var canvas = context.GetCanvasSize(page.Id);
					// The height keeps the canvas aspect ratio: a 1024 by 768 canvas gives a 160
					// by 120 image.
					items.Add(Item(page, page.Title, new Image { Width = thumbnailWidth, Height = thumbnailWidth * canvas.Height / canvas.Width }));
				}
			}
			helper.Reload(items);
			Paint();
		}

		private Border Item(object tag, string title, Image image)
		{
			OutlinedTextBox label = new() { Text = title, Height = 20, VerticalAlignment = VerticalAlignment.Top };
			// Groups get an empty Image so that every tile's first Image is its thumbnail slot.
			// The transparent background makes the whole tile hit-testable, and the black border
			// stays invisible until DropLine gives it thickness.
			Border item = new() { Tag = tag, Child = new Grid { Children = { image ?? new Image(), label } }, Margin = new Thickness(margin), Background = Brushes.Transparent, BorderBrush = Brushes.Black };
			item.MouseLeftButtonDown += OnItemMouseDown;
			item.MouseRightButtonUp += (sender, e) => OpenMenu(item);
			return item;
		}

		private static T Child<T>(Border item) => ((Grid)item.Child).Children.OfType<T>().First();

		private Border ItemOf(Identifier id) => Items<object>().Find(item => ItemsVirtualizationHelper.IdOf(item.Tag).Equals(id));

		private void OnTitleChanged(object sender, EventArgs e)
		{
			Items<object>().FindAll(item => item.Tag == sender).ForEach(item => Child<OutlinedTextBox>(item).Text = sender is Page page ? page.Title : ((Group)sender).Title);
		}

		private void UpdateThumbnail(PageId pageId)
		{
			Image image = Child<Image>(ItemOf(pageId));
			// Fetches a thumbnail at the image's set width and height, shows it, and caches it so
			// OnPageVisible stops asking for it.
			image.Source = thumbnails[pageId] = Bitmap(context.GetPageThumbnail(pageId, (int)image.Width, (int)image.Height));
		}

		private static BitmapSource Bitmap(IntPtr hbitmap) => Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

		/// <summary>
		/// True only when no thumbnail is cached, which tells the helper to raise ThumbnailUpdated.
		/// </summary>
		public bool OnPageVisible(PageId pageId) => !thumbnails.ContainsKey(pageId);

		public void OnPageInvisible(PageId pageId)
		{
			thumbnails.Remove(pageId);
			Child<Image>(ItemOf(pageId)).Source = null;
			context.DeletePageThumbnail(pageId);
		}

		/// <summary>
		/// Copies the keys first because OnPageInvisible removes entries from the dictionary. The
		/// helper calls this before clearing the panel, so ItemOf still finds the old tiles.
		/// </summary>
		public void OnAllUnloaded() => thumbnails.Keys.ToList().ForEach(OnPageInvisible);

		public void OnPageThumbnailUpdated(PageId pageId)
		{
			// Pages out of view have no cached thumbnail and fetch a fresh one when they scroll
			// in, so only visible pages refetch now.
			if (helper.IsPageVisible(pageId))
			{
				UpdateThumbnail(pageId);
			}
		}

		private void Paint() => Items<Page>().ForEach(tile => tile.Background = selection.Contains(((Page)tile.Tag).Id) ? SystemColors.HighlightBrush : Brushes.Transparent);

		private void OnItemMouseDown(object sender, MouseButtonEventArgs e)
		{
			dragItem = (Border)sender;
			dragStart = e.GetPosition(this);
			OutlinedTextBox label = Child<OutlinedTextBox>(dragItem);
			if (e.ClickCount == 2 && new Rect(label.RenderSize).Contains(e.GetPosition(label)))
			{
				BeginEdit(dragItem);
			}
			else if (dragItem.Tag is Page page)
			{
				// Without Ctrl, the set is cleared first, so the Remove below fails and the page
				// becomes the only selection. With Ctrl, a click toggles the page: with a and b
				// selected, Ctrl-clicking b leaves a.
				if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
				{
					selection.Clear();
				}
				if (!selection.Remove(page.Id))
				{
					selection.Add(page.Id);
				}
				Paint();
				context.OnSinglePageSelected(page.Id, selection.ToList());
			}
		}

		public void OnPageChanging(PageId from, List<PageId> prevSelection, PageId to, List<PageId> newSelection)
		{
			selection = newSelection.ToList();
			Paint();
			ItemOf(to)?.BringIntoView();
		}

		public void GetSelectedPageIds(out List<PageId> ids) => ids = selection.ToList();

		public void DeselectAllExceptCurrentPage(PageId pageId)
		{
			selection = new() { pageId };
			Paint();
		}

		public bool IsContextMenuOpen() => menu.IsOpen;

		private void OpenMenu(Border target)
		{
			// This copy, taken when the menu opens, decides which entries are enabled; each click
			// handler reads the selection again at click time.
			List<PageId> ids = selection.ToList();
			// For a page, the group is the header that precedes it in the panel.
			GroupId groupId = target.Tag is Group group ? group.Id : helper.GetGroup(((Page)target.Tag).Id);
			menu.Items.Clear();
			AddItem(eInsertBlankPage, context.InsertBlankPage);
			AddItem(eInsertBlankPage4x3, context.InsertBlankPage4x3);
			AddItem(eInsertBlankPage16x9, context.InsertBlankPage16x9);
			AddItem(eInsertBlankPage16x9Large, context.InsertBlankPage16x9Large);
			AddItem(eClonePage, pageIds => pageIds.ForEach(context.ClonePage), context.IsClonePageEnabled(ids));
			AddItem(eRenamePage, _ => BeginEdit(target), target.Tag is Page);
			AddItem(eDeletePage, context.DeletePages, context.CanDeletePages(ids));
			AddItem(eCutPage, context.CutPages);
			AddItem(eCopyPage, context.CopyPages);
			AddItem(ePaste, _ => context.Paste(), context.CanPaste());
			AddItem(eResetPage, context.ResetPages, context.CanResetPages(ids));
			AddItem(eClearPage, context.ClearPages, context.CanClearPages(ids));
			AddItem(eClearInkFromPage, context.ClearInkFromPages, context.CanClearInkFromPages(ids));
			AddItem(eScreenShade, context.DoScreenShade).IsChecked = target.Tag is Page page && context.IsScreenShadeShown(page.Id);
			AddItem(eSetBackgroundFill, _ => context.SetBackgroundFill(), context.CanSetBackgroundFill());
			// A null action makes a submenu header with no click handler; the two theme entries
			// below are its children.
			MenuItem theme = AddItem(eRemoveTheme, null);
			AddItem(eRemoveThemeFromAllPages, _ => context.RemoveThemeFromAllPages(), context.CanRemoveThemeFromAllPages(), theme);
			AddItem(eRemoveThemeFromPage, context.RemoveThemeFromPages, context.CanRemoveThemeFromPages(ids), theme);
			AddItem(eShowAllLinks, context.ShowAllLinks, context.CanShowAllLinks(ids));
			AddItem(eAddPageToGallery, context.AddPageToGallery, context.CanAddPageToGallery(ids));
			AddItem(ePageTo4x3, context.ConvertTo4x3, context.CanConvertPageTo4x3(ids));
			AddItem(ePageTo16x9, context.ConvertTo16x9, context.CanConvertPageTo16x9(ids));
			AddItem(ePageTo16x9Large, context.ConvertTo16x9Large, context.CanConvertPageTo16x9Large(ids));
			// Inserts after the target group. If the group is not found, FindIndex gives -1, which
			// cast to uint and incremented wraps to 0 in unchecked arithmetic.
			AddItem(eAddNewGroup, _ => context.InsertNewGroup((uint)groups.FindIndex(item => item.Id.Equals(groupId)) + 1));
			AddItem(eRenameGroup, _ => BeginEdit(ItemOf(groupId)));
			AddItem(eDeleteGroup, _ => context.DeleteGroup(groupId));
			AddItem(eMoveGroupUp, _ => context.MoveGroupUp(groupId), context.CanMoveGroupUp(groupId));
			AddItem(eMoveGroupDown, _ => context.MoveGroupDown(groupId), context.CanMoveGroupDown(groupId));
			menu.IsOpen = true;
		}

		private MenuItem AddItem(StringId id, Action<List<PageId>> action, bool enabled = true, MenuItem parent = null)
		{
			MenuItem item = new() { Header = strings.GetValueOrDefault(id), IsEnabled = enabled };
			if (action != null)
			{
				item.Click += (sender, e) => action(selection.ToList());
			}
			(parent?.Items ?? menu.Items).Add(item);
			return item;
		}

		public bool IsInEditMode() => editor != null;

		private void BeginEdit(Border item)
		{
			// Commits any open edit first, so at most one editor exists at a time.
			FinalizeTitleUpdate();
			// The box goes into the tile's grid after the label, so it draws over it; its Tag
			// records what is being renamed.
			TextBox box = editor = new() { Text = Child<OutlinedTextBox>(item).Text, Tag = item.Tag, VerticalAlignment = VerticalAlignment.Top };
			box.KeyDown += (sender, e) =>
			{
				if (e.Key == Key.Enter)
				{
					FinalizeTitleUpdate();
				}
				else if (e.Key == Key.Escape)
				{
					CloseEditor();
				}
			};
			box.LostKeyboardFocus += (sender, e) => FinalizeTitleUpdate();
			// Focus is deferred to Loaded, when the box has joined the visual tree.
			box.Loaded += (sender, e) => box.Focus();
			((Grid)item.Child).Children.Add(box);
		}

		public void FinalizeTitleUpdate()
		{
			// CloseEditor nulls editor before removing the box. A LostKeyboardFocus raised during
			// the removal therefore finds nothing, and no second rename is sent.
			TextBox box = CloseEditor();
			if (box?.Tag is Page page)
			{
				context.RenamePage(page.Id, box.Text);
			}
			else if (box?.Tag is Group group)
			{
				context.RenameGroup(group.Id, box.Text);
			}
		}

		private TextBox CloseEditor()
		{
			TextBox box = editor;
			editor = null;
			(box?.Parent as Grid)?.Children.Remove(box);
			return box;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			List<PageId> ids = selection.ToList();
			bool control = Keyboard.Modifiers == ModifierKeys.Control;
			// No shortcuts run while editing, so Delete, Backspace and Ctrl with C, X or V are
			// left to the text box; Ctrl must be the only modifier.
			Action action = IsInEditMode() ? null : e.Key switch
			{
				Key.Delete or Key.Back when context.CanDeletePages(ids) => () => context.DeletePages(ids),
				Key.C when control => () => context.CopyPages(ids),
				Key.X when control => () => context.CutPages(ids),
				Key.V when control && context.CanPaste() => context.Paste,
				_ => null
			};
			action?.Invoke();
		}

		public void ScreenToClient(ref int x, ref int y)
		{
			Point point = PointFromScreen(new Point(x, y));
			x = (int)point.X;
			y = (int)point.Y;
		}

		private Rect Bounds(FrameworkElement item) => new Rect(item.TranslatePoint(new Point(), this), item.RenderSize);

		private double Middle(FrameworkElement item) => Bounds(item).Top + item.RenderSize.Height / 2;

		private int Closest(List<Border> items, int y)
		{
			// Pairs each tile centre's distance from y with the tile's index. Tuple Min compares
			// distance and then index, so ties go to the lower index, and an empty list yields -1.
			// For centres 50 and 150 and y 110, the distances are 60 and 40, giving index 1.
			return items.Select((item, index) => (Math.Abs(Middle(item) - y), index)).DefaultIfEmpty((0.0, -1)).Min().Item2;
		}

		public int GetItemFromPoint(int x, int y) => Items<Page>().FindIndex(tile => Bounds(tile).Contains(x, y));

		public int GetClosestItemFromPoint(int x, int y) => Closest(Items<Page>(), y);

		public int GetClosestGroupItemFromPoint(int x, int y) => Closest(Items<Group>(), y);

		public bool ShouldInsertAfterPageIndex(int x, int y, int pageIndex) => y > Middle(Items<Page>()[pageIndex]);

		public bool ShouldInsertAfterGroupIndex(int x, int y, int groupIndex) => y > Middle(Items<Group>()[groupIndex]);

		public void UpdatePageDropFeedback(int oldIndex, int newIndex, bool insertAfter) => DropLine(Items<Page>(), newIndex, insertAfter);

		public void UpdateGroupDropFeedback(int newIndex, bool insertAfter) => DropLine(Items<Group>(), newIndex, insertAfter);

		private static void DropLine(List<Border> items, int index, bool after)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Only the target gets a 2-pixel top edge (before) or bottom edge (after). All
				// other tiles are reset, so an index of -1 clears every tile.
				items[i].BorderThickness = new Thickness(0, i == index && !after ? 2 : 0, 0, i == index && after ? 2 : 0);
			}
		}

		public bool DoScroll(int x, int y)
		{
			// Within 20 pixels of the top or bottom edge, scrolls 16 pixels that way unless
			// already at that end; down wins if both hold.
			bool up = y < 20 && scrollViewer.VerticalOffset > 0;
			bool down = y > ActualHeight - 20 && scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight;
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (down ? 16 : up ? -16 : 0));
			return up || down;
		}

		public int ConvertToDocCoordinates(float documentWidth, ref int x, ref int y)
		{
			int index = GetItemFromPoint(x, y);
			if (index >= 0)
			{
				Image image = Child<Image>(Items<Page>()[index]);
				Point point = TranslatePoint(new Point(x, y), image);
				x = (int)(point.X * documentWidth / image.ActualWidth);
				// Both axes scale by documentWidth over the image width, which works because the
				// tile keeps the page's aspect ratio. A 160-wide image, a width of 1024 and the
				// point 80, 60 give 512, 384.
				y = (int)(point.Y * documentWidth / image.ActualWidth);
			}
			return index;
		}

		public int DrawItemDropFeedbackOnPage(int x, int y, IntPtr hbitmap)
		{
			int index = GetItemFromPoint(x, y);
			if (index >= 0)
			{
				((Grid)Items<Page>()[index].Child).Children.Add(new Image { Source = Bitmap(hbitmap) });
			}
			return index;
		}

		public void EraseItemDropFeedbackOnPage(int pageIndex)
		{
			if (Items<Page>().ElementAtOrDefault(pageIndex)?.Child is Grid grid)
			{
				grid.Children.OfType<Image>().Skip(1).ToList().ForEach(grid.Children.Remove);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Border item = dragItem;
			if (e.LeftButton == MouseButtonState.Released || IsInEditMode())
			{
				dragItem = null;
			}
			else if (item != null && (e.GetPosition(this) - dragStart).Length > SystemParameters.MinimumHorizontalDragDistance)
			{
				// Cleared before starting, so one press starts at most one drag; the straight-line
				// distance is checked against the horizontal threshold.
				dragItem = null;
				if (item.Tag is Group group)
				{
					context.DoDragDropGroup(group.Id);
				}
				else
				{
					context.DoDragDrop(selection.ToList());
				}
			}
		}

		private void Drag(DragEventArgs e, DragCall call)
		{
			Point point = PointToScreen(e.GetPosition(this));
			// GetComInterfaceForObject adds a reference, which Release drops once the context call
			// returns.
			IntPtr dataObject = Marshal.GetComInterfaceForObject(e.Data, typeof(System.Runtime.InteropServices.ComTypes.IDataObject));
			call(dataObject, (long)e.KeyStates, (int)point.X, (int)point.Y, out long effect);
			Marshal.Release(dataObject);
			e.Effects = (DragDropEffects)effect;
		}
	}
}
