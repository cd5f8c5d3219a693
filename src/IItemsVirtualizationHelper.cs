/*
 * Declares how callers subscribe one handler per virtualization event and query whether a page
 * exists or is visible, which group owns it, and which pages fall inside a viewport rectangle.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using libPageSorter2.DataTypes;

namespace libPageSorter2
{
    public interface IItemsVirtualizationHelper
    {
        /// <summary>
        /// Each Register overload takes a different delegate type, so the handler's type alone
        /// picks the overload.
        /// </summary>
        void Register(GroupLoaded handler);
        void Register(GroupUnloaded handler);
        void Register(GroupVisibilityChanged handler);
        void Register(ThumbnailUpdated handler);
        void Register(PageLoaded handler);
        void Register(PageUnloaded handler);
        void Register(DocumentChanged handler);
        void Register(ScrollChanged handler);
        void Register(LayoutUpdateStarted handler);
        void Register(LayoutUpdateCompleted handler);
        bool PageExists(PageId pageId);
        bool IsPageVisible(PageId pageId);
        GroupId GetGroup(PageId pageId);
        List<PageId> GetVisiblePages(Rect viewPort);
    }
}
