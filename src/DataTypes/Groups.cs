/*
 * Holds the ordered groups and their pages. Every structural edit runs through Changed, which
 * applies the edit and then raises ItemChanged with one id, so handlers always see the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace libPageSorter2.DataTypes
{
    /// <summary>
    /// The sorter's model of the document; every edit raises ItemChanged with the id of what moved.
    /// </summary>
    public class Groups : List<Group>
    {
        public event NotifyItemChangedEventHandler ItemChanged;

        public List<PageId> GetSortedPageIds() => this.SelectMany(group => group.Pages).Select(page => page.Id).ToList();

        public Page FindPage(PageId pageId) => this.SelectMany(group => group.Pages).FirstOrDefault(page => page.Id.Equals(pageId));

        public Group FindGroup(GroupId groupId) => Find(group => group.Id.Equals(groupId));

        public void InsertGroup(int index, Group group) => Changed(group.Id, () => Insert(index, group));

        /// <summary>
        /// The id is read before the edit runs, because the group is gone afterwards. An index out
        /// of range throws before anything changes.
        /// </summary>
        public void RemoveGroup(int index) => Changed(this[index].Id, () => RemoveAt(index));

        public void MoveGroup(int oldIndex, int newIndex) => Changed(this[oldIndex].Id, () => Move(this, oldIndex, this, newIndex));

        public void InsertPage(GroupId groupId, int index, Page page) => Changed(page.Id, () => FindGroup(groupId).Pages.Insert(index, page));

        public void RemovePage(GroupId groupId, uint index) => Changed(FindGroup(groupId).Pages[(int)index].Id, () => FindGroup(groupId).Pages.RemoveAt((int)index));

        /// <summary>
        /// Move removes before it inserts, so newIndex counts positions after the removal: in a, b,
        /// c, moving 0 to 2 gives b, c, a. An unknown group id makes FindGroup return null, and the
        /// call then throws.
        /// </summary>
        public void MovePage(GroupId oldGroupId, uint oldIndex, GroupId newGroupId, uint newIndex) => Changed(FindGroup(oldGroupId).Pages[(int)oldIndex].Id, () => Move(FindGroup(oldGroupId).Pages, (int)oldIndex, FindGroup(newGroupId).Pages, (int)newIndex));

        private static void Move<T>(List<T> from, int oldIndex, List<T> to, int newIndex)
        {
            T item = from[oldIndex];
            from.RemoveAt(oldIndex);
            to.Insert(newIndex, item);
        }

        private void Changed(Identifier id, Action edit)
        {
            // If the edit throws, no event is raised.
            edit();
            ItemChanged?.Invoke(this, new NotifyItemChangedEventArgs(id));
        }
    }
}
