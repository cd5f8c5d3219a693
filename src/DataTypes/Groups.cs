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

        public List<PageId> GetSortedPageIds()
        {
            return this.SelectMany(group => group.Pages).Select(page => page.Id).ToList();
        }

        public Page FindPage(PageId pageId)
        {
            return this.SelectMany(group => group.Pages).FirstOrDefault(page => page.Id.Equals(pageId));
        }

        public Group FindGroup(GroupId groupId)
        {
            return Find(group => group.Id.Equals(groupId));
        }

        public void InsertGroup(int index, Group group)
        {
            Insert(index, group);
            OnItemChanged(group.Id);
        }

        public void RemoveGroup(int index)
        {
            GroupId groupId = this[index].Id;
            RemoveAt(index);
            OnItemChanged(groupId);
        }

        public void MoveGroup(int oldIndex, int newIndex)
        {
            Group group = this[oldIndex];
            RemoveAt(oldIndex);
            Insert(newIndex, group);
            OnItemChanged(group.Id);
        }

        public void InsertPage(GroupId groupId, int index, Page page)
        {
            FindGroup(groupId).Pages.Insert(index, page);
            OnItemChanged(page.Id);
        }

        public void RemovePage(GroupId groupId, uint index)
        {
            List<Page> pages = FindGroup(groupId).Pages;
            PageId pageId = pages[(int)index].Id;
            pages.RemoveAt((int)index);
            OnItemChanged(pageId);
        }

        public void MovePage(GroupId oldGroupId, uint oldIndex, GroupId newGroupId, uint newIndex)
        {
            List<Page> pages = FindGroup(oldGroupId).Pages;
            Page page = pages[(int)oldIndex];
            pages.RemoveAt((int)oldIndex);
            FindGroup(newGroupId).Pages.Insert((int)newIndex, page);
            OnItemChanged(page.Id);
        }

        private void OnItemChanged(Identifier id)
        {
            ItemChanged?.Invoke(this, new NotifyItemChangedEventArgs(id));
        }
    }
}
