/*
 * Fills the panel with tagged elements and reports which items load, unload, and enter or leave
 * the viewport. Reports go to handlers registered per delegate type and to the listener. Reload
 * swaps every child and then recomputes visibility, as every scroll does. Visibility is a cached
 * list of tags, so IsPageVisible reflects the last update rather than live layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using libPageSorter2.DataTypes;
using Page = libPageSorter2.DataTypes.Page;

namespace libPageSorter2
{
    /// <summary>
    /// Fills the sorter's panel and tells the listener which pages scroll in and out of view.
    /// </summary>
    public class ItemsVirtualizationHelper : IItemsVirtualizationHelper
    {
        private readonly ScrollViewer scrollViewer;
        private readonly Panel itemsPanel;
        private readonly IVirtualizationEventListener listener;
        /// <summary>
        /// Keyed by the handler's concrete delegate type; several registrations of one type are
        /// combined into one multicast delegate.
        /// </summary>
        private readonly Dictionary<Type, Delegate> handlers = new();
        private List<object> visible = new();
        /// <summary>
        /// While true, UpdateVisibility keeps the old list, so no visibility events are raised.
        /// </summary>
        private bool paused;

        public ItemsVirtualizationHelper(ScrollViewer scrollViewer, Panel itemsPanel, IVirtualizationEventListener listener)
        {
            this.scrollViewer = scrollViewer;
            this.itemsPanel = itemsPanel;
            this.listener = listener;
            scrollViewer.ScrollChanged += (sender, e) => Raise(typeof(ScrollChanged), e);
            scrollViewer.ScrollChanged += (sender, e) => UpdateVisibility();
        }

        public void Register(GroupLoaded handler) => Add(handler);
        public void Register(GroupUnloaded handler) => Add(handler);
        public void Register(GroupVisibilityChanged handler) => Add(handler);
        public void Register(ThumbnailUpdated handler) => Add(handler);
        public void Register(PageLoaded handler) => Add(handler);
        public void Register(PageUnloaded handler) => Add(handler);
        public void Register(DocumentChanged handler) => Add(handler);
        public void Register(ScrollChanged handler) => Add(handler);
        public void Register(LayoutUpdateStarted handler) => Add(handler);
        public void Register(LayoutUpdateCompleted handler) => Add(handler);

        public bool PageExists(PageId pageId) => Tags().Any(tag => IdOf(tag).Equals(pageId));

        public bool IsPageVisible(PageId pageId) => visible.Any(tag => IdOf(tag).Equals(pageId));

        public GroupId GetGroup(PageId pageId)
        {
            List<object> tags = Tags().ToList();
            // Finds the page's position among all tags and takes the last group header before it.
            // For tags G1, p1, G2, p2, p3 and page p3, that is G2. An unknown page gives index -1,
            // Take yields nothing, and the result is null.
            return tags.Take(tags.FindIndex(tag => IdOf(tag).Equals(pageId))).OfType<Group>().LastOrDefault()?.Id;
        }

        public List<PageId> GetVisiblePages(Rect viewPort) => Tags(viewPort).OfType<Page>().Select(page => page.Id).ToList();

        public void Reload(IEnumerable<FrameworkElement> items)
        {
            Raise(typeof(LayoutUpdateStarted));
            // Paused only between LayoutUpdateStarted and LayoutUpdateCompleted, so visibility is
            // never measured on a half-built panel.
            paused = true;
            Tags().ToList().ForEach(tag => Raise(tag is Page ? typeof(PageUnloaded) : typeof(GroupUnloaded), IdOf(tag)));
            // Runs while the old elements are still in the panel, so the listener can still reach
            // their tiles.
            listener.OnAllUnloaded();
            // Emptied so that the final UpdateVisibility treats every item in view as newly
            // visible and raises its events afresh.
            visible.Clear();
            itemsPanel.Children.Clear();
            foreach (FrameworkElement item in items)
            {
                itemsPanel.Children.Add(item);
                Raise(item.Tag is Page ? typeof(PageLoaded) : typeof(GroupLoaded), IdOf(item.Tag));
            }
            itemsPanel.UpdateLayout();
            Raise(typeof(LayoutUpdateCompleted));
            paused = false;
            Raise(typeof(DocumentChanged));
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            List<object> old = visible;
            visible = paused ? old : Tags(new Rect(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight)).ToList();
            // Walks the symmetric difference using the tags' own equality. With old G1, p1, p2 and
            // new p2, p3, G1 and p1 are reported as leaving and p3 as entering.
            foreach (object tag in old.Except(visible).Concat(visible.Except(old)))
            {
                Identifier id = IdOf(tag);
                if (tag is Group)
                {
                    Raise(typeof(GroupVisibilityChanged), id, visible.Contains(tag));
                }
                else if (!visible.Contains(tag))
                {
                    listener.OnPageInvisible((PageId)id);
                }
                else if (listener.OnPageVisible((PageId)id))
                {
                    // The listener returns true only when the page needs a thumbnail, and only
                    // then is ThumbnailUpdated raised.
                    Raise(typeof(ThumbnailUpdated), id);
                }
            }
        }

        internal static Identifier IdOf(object tag) => tag is Page page ? page.Id : ((Group)tag).Id;

        private IEnumerable<object> Tags(Rect? viewPort = null)
        {
            return itemsPanel.Children.OfType<FrameworkElement>()
                .Where(item => viewPort == null || new Rect((Point)VisualTreeHelper.GetOffset(item), item.RenderSize).IntersectsWith(viewPort.Value))
                .Select(item => item.Tag);
        }

        private void Add(Delegate handler)
        {
            handlers[handler.GetType()] = Delegate.Combine(handlers.GetValueOrDefault(handler.GetType()), handler);
        }

        /// <summary>
        /// Nothing happens when no handler of that type is registered; args must match the
        /// delegate's parameters or DynamicInvoke throws.
        /// </summary>
        private void Raise(Type kind, params object[] args) => handlers.GetValueOrDefault(kind)?.DynamicInvoke(args);
    }
}
