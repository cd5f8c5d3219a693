using System;

namespace libPageSorter2.DataTypes
{
    public delegate void NotifyPagePropertyEventHandler(object sender, NotifyPagePropertyChangedEventArgs e);
    public delegate void NotifyGroupPropertyEventHandler(object sender, NotifyGroupPropertyChangedEventArgs e);
    public delegate void NotifyItemChangedEventHandler(object sender, NotifyItemChangedEventArgs e);

    /// <summary>
    /// Provides a string identifier for an object.  The string has no inherent meaning to the object, however it may have
    /// been assigned a meaning that uniquely identiifies a context.
    /// </summary>
    public interface Identifier
    {
        /// <summary>
        /// A string that can be used to identify the object
        /// </summary>
        string IdString { get; }
    }

    /// <summary>
    /// Provides an identifier that is an instance of type T
    /// </summary>
    /// <typeparam name="T">A type that implements Identifier</typeparam>
    public interface Identified<T>
    {
        /// <summary>
        /// An instance of an identifier used by the application to identify the object
        /// </summary>
        T Id { get; }
    }

    /// <summary>Identifies a page; ids are equal when their strings are.</summary>
    public class PageId : Identifier
    {
        public PageId(string idString) => IdString = idString;
        public string IdString { get; }
        public override bool Equals(object obj) => obj is PageId other && other.IdString == IdString;
        public override int GetHashCode() => IdString.GetHashCode();
    }

    /// <summary>Identifies a group; ids are equal when their strings are.</summary>
    public class GroupId : Identifier
    {
        public GroupId(string idString) => IdString = idString;
        public string IdString { get; }
        public override bool Equals(object obj) => obj is GroupId other && other.IdString == IdString;
        public override int GetHashCode() => IdString.GetHashCode();
    }

    /// <summary>Names the page whose property changed.</summary>
    public class NotifyPagePropertyChangedEventArgs : EventArgs
    {
        public NotifyPagePropertyChangedEventArgs(PageId pageId) => PageId = pageId;
        public PageId PageId { get; }
    }

    /// <summary>Names the group whose property changed.</summary>
    public class NotifyGroupPropertyChangedEventArgs : EventArgs
    {
        public NotifyGroupPropertyChangedEventArgs(GroupId groupId) => GroupId = groupId;
        public GroupId GroupId { get; }
    }

    /// <summary>Names the page or group that an edit of Groups moved.</summary>
    public class NotifyItemChangedEventArgs : EventArgs
    {
        public NotifyItemChangedEventArgs(Identifier id) => Id = id;
        public Identifier Id { get; }
    }
}
