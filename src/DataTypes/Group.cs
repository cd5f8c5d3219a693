/*
 * Holds one group's id, title and page list; assigning the title notifies subscribers with the
 * group's id.
 */
using System.Collections.Generic;

namespace libPageSorter2.DataTypes
{
    /// <summary>A group of the host's document with its pages in document order.</summary>
    public class Group(GroupId id, string title) : Identified<GroupId>
    {
        private string title = title;

        public event NotifyGroupPropertyEventHandler PropertyChanged;

        public GroupId Id { get; } = id;

        public List<Page> Pages { get; } = new();

        public string Title
        {
            get => title;
            set
            {
                title = value;
                // Fires on every assignment, even when the title is unchanged, and only after the
                // field already holds the new value.
                PropertyChanged?.Invoke(this, new NotifyGroupPropertyChangedEventArgs(Id));
            }
        }
    }
}
