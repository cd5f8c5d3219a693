namespace libPageSorter2.DataTypes
{
    /// <summary>A page of the host's document as the sorter shows it.</summary>
    public class Page(PageId id, string title) : Identified<PageId>
    {
        private string title = title;

        public event NotifyPagePropertyEventHandler PropertyChanged;

        public PageId Id { get; } = id;

        public string Title
        {
            get => title;
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, new NotifyPagePropertyChangedEventArgs(Id));
            }
        }
    }
}
