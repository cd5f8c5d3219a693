using System.Collections.Generic;

namespace libPageSorter2.DataTypes
{
    /// <summary>
    /// A group of the host's document with its pages in document order.
    /// </summary>
    public class Group : Identified<GroupId>
    {
        private string title;

        public Group(GroupId id, string title)
        {
            Id = id;
            this.title = title;
        }

        public event NotifyGroupPropertyEventHandler PropertyChanged;

        public GroupId Id { get; }

        public List<Page> Pages { get; } = new List<Page>();

        public string Title
        {
            get => title;
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, new NotifyGroupPropertyChangedEventArgs(Id));
            }
        }
    }
}
