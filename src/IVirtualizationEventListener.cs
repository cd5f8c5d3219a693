using libPageSorter2.DataTypes;

namespace libPageSorter2
{
    /// <summary>
    /// Receives visibility changes so thumbnails load only for pages in view.
    /// </summary>
    public interface IVirtualizationEventListener
    {
        bool OnPageVisible(PageId pageId); // If true return is requesting UpdateThumbnail to be invoked,
                                           // If false return do nothing.

        void OnPageInvisible(PageId pageId);

        /// <summary>
        /// Raised when every page has been unloaded at once.
        /// </summary>
        void OnAllUnloaded();
    }
}
