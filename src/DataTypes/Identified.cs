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

    /// <summary>A page's id.</summary>
    public record PageId(string IdString) : Identifier;

    /// <summary>A group's id.</summary>
    public record GroupId(string IdString) : Identifier;

    /// <summary>Names the changed page.</summary>
    public class NotifyPagePropertyChangedEventArgs(PageId pageId) : EventArgs
    {
        public PageId PageId { get; } = pageId;
    }

    /// <summary>Names the changed group.</summary>
    public class NotifyGroupPropertyChangedEventArgs(GroupId groupId) : EventArgs
    {
        public GroupId GroupId { get; } = groupId;
    }

    /// <summary>Names the page or group that an edit moved.</summary>
    public class NotifyItemChangedEventArgs(Identifier id) : EventArgs
    {
        public Identifier Id { get; } = id;
    }
}
