/*
 * Declares the delegate types that IItemsVirtualizationHelper.Register accepts: page and group
 * events pass an id, scrolling passes WPF ScrollChangedEventArgs, and layout and document events
 * pass nothing.
 */
using System.Windows;
using System.Windows.Controls;
using libPageSorter2.DataTypes;

namespace libPageSorter2
{
    public delegate void PageLoaded(PageId pageId);
    public delegate void PageUnloaded(PageId pageId);
    public delegate void ThumbnailUpdated(PageId pageId);
    public delegate void ScrollChanged(ScrollChangedEventArgs args);
    public delegate void LayoutUpdateStarted();
    public delegate void LayoutUpdateCompleted();
    public delegate void GroupLoaded(GroupId groupId);
    public delegate void GroupUnloaded(GroupId groupId);
    public delegate void GroupVisibilityChanged(GroupId groupId, bool isVisible);
    public delegate void DocumentChanged();
}
