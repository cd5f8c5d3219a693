/*
 * Declares the operations a page sorter offers its host: sizing, notices about document, page and
 * group edits, selection and title-editing queries, hit testing, and drag-and-drop feedback.
 * Content changes are reported by page and group ids, while screen positions use integer item
 * indices with client or document coordinates.
 */
using libPageSorter2.DataTypes;
using libPageSorter2.Localization;
using System;
using System.Collections.Generic;

namespace libPageSorter2
{
    public interface IPageSorter
    {
        // Initialization and configuration
        void SetSize(int cx, int cy);

        // Getters
        List<PageId> GetSortedPageIdsByIndex();

        // Event handlers
        void OnDocumentChanged();
        void OnPageThumbnailUpdated(PageId pageId);
        void OnPageChanging(PageId from, List<PageId> prevSelection, PageId to, List<PageId> newSelection);
        void SetStrings(Dictionary<StringId, string> dictionary);
        void OnPagesAdded(List<PageId> pageIds);
        /// <summary>
        /// Each record is an unnamed tuple of page id, group id and unsigned value, and the records
        /// come as one list so several deletions arrive in a single call.
        /// </summary>
        void OnPagesDeleted(List<Tuple<PageId, GroupId, uint>> deleteRecords);
        void OnGroupAdded(GroupId groupId, int index);
        void OnGroupDeleted(GroupId groupId, int index);
        void OnPageRenamed(PageId pageId, string oldTitle, string newTitle);
        void OnGroupRenamed(GroupId groupId, string oldTitle, string newTitle);

        // Selection
        void GetSelectedPageIds(out List<PageId> ids);

        // Coordinate systems
        void ScreenToClient(ref int x, ref int y);

        // Item retrieval and styling
        int GetClosestItemFromPoint(int x, int y);
        int GetClosestGroupItemFromPoint(int x, int y);

        // Edit Title selection
        void DeselectAllExceptCurrentPage(PageId pageId);
        bool IsInEditMode();
        bool IsContextMenuOpen();
        void FinalizeTitleUpdate();

        // Item information
        GroupId GetGroupIdByIndex(int groupIndex);
        int GetItemFromPoint(int x, int y);
        int GetCount();
        int GetMinimumWidth();

        // Drag and drop operations
        bool ShouldInsertAfterPageIndex(int x, int y, int pageIndex);
        bool ShouldInsertAfterGroupIndex(int x, int y, int groupIndex);
        void UpdatePageDropFeedback(int oldIndex, int newIndex, bool insertAfter);
        void UpdateGroupDropFeedback(int newIndex, bool insertAfter);
        bool DoScroll(int x, int y);
        /// <summary>
        /// The coordinates are passed by reference, so the method may rewrite them in place while
        /// it also returns an int.
        /// </summary>
        int ConvertToDocCoordinates(float documentWidth, ref int x, ref int y);
        int DrawItemDropFeedbackOnPage(int x, int y, IntPtr hbitmap);
        void EraseItemDropFeedbackOnPage(int pageIndex);
        void OnGroupReordered(GroupId groupId, int oldIndex, int newIndex);
        /// <summary>
        /// A page move carries both the old and the new group, each with an unsigned index, so a
        /// move between groups is reported in one call.
        /// </summary>
        void OnPagesReordered(PageId pageId, GroupId oldGroupId, uint oldIndex, GroupId newGroupId, uint newIndex);
    }
}
