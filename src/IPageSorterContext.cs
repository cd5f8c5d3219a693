/*
 * Declares the services the sorter asks of its host: fetching pages, groups and thumbnails;
 * inserting, renaming, deleting and moving items; page actions, clipboard and aspect-ratio
 * conversion; and drag-and-drop. Many actions come paired with a Can or Is query, so availability
 * can be checked before the action runs. Page targets are passed as lists of page ids.
 */
using libPageSorter2.DataTypes;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace libPageSorter2
{
    public interface IPageSorterContext
    {
        // Page-related operations
        void OnSinglePageSelected(PageId pageId, List<PageId> selectedPageIds);
        void Update(Groups groups);
        void UpdateHostedWindowWidth();
        List<Page> GetPages(List<PageId> pageIds);
        /// <summary>
        /// Returns the thumbnail as a raw IntPtr handle at the requested width and height, and
        /// DeletePageThumbnail is the matching call keyed by the same page id.
        /// </summary>
        IntPtr GetPageThumbnail(PageId pageId, int w, int h);
        void DeletePageThumbnail(PageId pageId);

        // Editing capabilities
        GroupId InsertNewGroup(uint index);
        void InsertBlankPage(List<PageId> selectedIds);
        void InsertBlankPage4x3(List<PageId> selectedIds);
        void InsertBlankPage16x9(List<PageId> selectedIds);
        void InsertBlankPage16x9Large(List<PageId> selectedIds);
        bool IsScreenShadeShown(PageId pageId);
        bool IsClonePageEnabled(List<PageId> selectedIds);
        void ClonePage(PageId pageId);
        void RenamePage(PageId pageId, string newTitle);
        void RenameGroup(GroupId groupId, string newTitle);
        void DeleteGroup(GroupId groupId);
        bool CanMoveGroupUp(GroupId groupId);
        bool CanMoveGroupDown(GroupId groupId);
        void MoveGroupUp(GroupId groupId);
        void MoveGroupDown(GroupId groupId);

        // Getters
        int GetCurrentPageIndex();
        int GetPageIndexInGroup(PageId pageId, GroupId groupId);
        int GetPageIndexInDocument(PageId pageId);
        string GetGroupTitle(GroupId groupId);
        Group GetGroup(GroupId groupId);

        // Actions
        bool CanResetPages(List<PageId> pageIds);
        void ResetPages(List<PageId> pageIds);
        bool CanClearPages(List<PageId> pageIds);
        void ClearPages(List<PageId> pageIds);
        bool CanClearInkFromPages(List<PageId> pageIds);
        bool CanRemoveThemeFromAllPages();
        void RemoveThemeFromAllPages();
        bool CanRemoveThemeFromPages(List<PageId> pageIds);
        void RemoveThemeFromPages(List<PageId> pageIds);
        void ClearInkFromPages(List<PageId> pageIds);
        bool CanShowAllLinks(List<PageId> pageIds);
        void ShowAllLinks(List<PageId> pageIds);
        bool CanAddPageToGallery(List<PageId> pageIds);
        void AddPageToGallery(List<PageId> pageIds);
        void DoScreenShade(List<PageId> pageIds);
        void SetBackgroundFill();
        bool CanSetBackgroundFill();

        // Drag and drop
        void DoDragDrop(List<PageId> selectedIds);
        void DoDragDropGroup(GroupId selectedGroupId);
        /// <summary>
        /// DragEnter, DragOver and Drop get the data object as a raw IntPtr and the key state and
        /// point as input, and they hand the chosen drop effect back through the out parameter.
        /// </summary>
        bool DragEnter(IntPtr dataObject, long keyState, int x, int y, out long effect);
        bool DragOver(IntPtr dataObject, long keyState, int x, int y, out long effect);
        bool Drop(IntPtr dataObject, long keyState, int x, int y, out long effect);
        bool DragLeave();

        // Delete/Backspace in sorter
        void DeletePages(List<PageId> pageIds);
        bool CanDeletePages(List<PageId> pageIds);

        // Cut, Copy, Paste
        void CopyPages(List<PageId> pageIds);
        void CutPages(List<PageId> pageIds);
        bool CanPaste();
        void Paste();

        // Aspect ratio
        bool CanConvertPageTo4x3(List<PageId> pageIds);
        bool CanConvertPageTo16x9(List<PageId> pageIds);
        bool CanConvertPageTo16x9Large(List<PageId> pageIds);
        void ConvertTo4x3(List<PageId> pageIds);
        void ConvertTo16x9(List<PageId> pageIds);
        void ConvertTo16x9Large(List<PageId> pageIds);
        /// <summary>
        /// Uses System.Drawing.Size rather than a WPF type for one page's canvas dimensions.
        /// </summary>
        Size GetCanvasSize(PageId pageId);
    }
}
