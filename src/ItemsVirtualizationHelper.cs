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
    /// Holds the sorter's elements in its panel and tells the listener which pages scroll into and out of view.
    /// </summary>
    public class ItemsVirtualizationHelper : IItemsVirtualizationHelper
    {
        private readonly ScrollViewer scrollViewer;
        private readonly Panel itemsPanel;
        private readonly IVirtualizationEventListener listener;
        private readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();
        private List<PageId> visiblePages = new List<PageId>();
        private List<GroupId> visibleGroups = new List<GroupId>();
        private bool paused;

        public ItemsVirtualizationHelper(ScrollViewer scrollViewer, Panel itemsPanel, IVirtualizationEventListener listener)
        {
            this.scrollViewer = scrollViewer;
            this.itemsPanel = itemsPanel;
            this.listener = listener;
            scrollViewer.ScrollChanged += (sender, e) =>
            {
                Raise(typeof(ScrollChanged), e);
                UpdateVisibility();
            };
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

        public bool PageExists(PageId pageId)
        {
            return Tags().OfType<Page>().Any(page => page.Id.Equals(pageId));
        }

        public bool IsPageVisible(PageId pageId)
        {
            return visiblePages.Contains(pageId);
        }

        public GroupId GetGroup(PageId pageId)
        {
            Group group = null;
            foreach (object tag in Tags())
            {
                if (tag is Page page && page.Id.Equals(pageId))
                {
                    return group?.Id;
                }
                group = tag as Group ?? group;
            }
            return null;
        }

        public List<PageId> GetVisiblePages(Rect viewPort)
        {
            return Tags(viewPort).OfType<Page>().Select(page => page.Id).ToList();
        }

        public void Reload(IEnumerable<FrameworkElement> items)
        {
            Raise(typeof(LayoutUpdateStarted));
            paused = true;
            foreach (object tag in Tags())
            {
                Raise(tag is Page ? typeof(PageUnloaded) : typeof(GroupUnloaded), IdOf(tag));
            }
            listener.OnAllUnloaded();
            visiblePages.Clear();
            visibleGroups.Clear();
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
            if (paused)
            {
                return;
            }
            List<object> tags = Tags(new Rect(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight)).ToList();
            List<PageId> oldPages = visiblePages;
            List<GroupId> oldGroups = visibleGroups;
            visiblePages = tags.OfType<Page>().Select(page => page.Id).ToList();
            visibleGroups = tags.OfType<Group>().Select(group => group.Id).ToList();
            oldPages.Except(visiblePages).ToList().ForEach(listener.OnPageInvisible);
            foreach (PageId pageId in visiblePages.Except(oldPages).Where(listener.OnPageVisible))
            {
                Raise(typeof(ThumbnailUpdated), pageId);
            }
            foreach (GroupId groupId in oldGroups.Except(visibleGroups).Concat(visibleGroups.Except(oldGroups)))
            {
                Raise(typeof(GroupVisibilityChanged), groupId, visibleGroups.Contains(groupId));
            }
        }

        private static Identifier IdOf(object tag)
        {
            return tag is Page page ? page.Id : ((Group)tag).Id;
        }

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

        private void Raise(Type kind, params object[] args)
        {
            handlers.GetValueOrDefault(kind)?.DynamicInvoke(args);
        }
    }
}
