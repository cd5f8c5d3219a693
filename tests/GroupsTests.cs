using System.Collections.Generic;
using System.Linq;
using libPageSorter2.DataTypes;
using Xunit;

public class GroupsTests
{
    private readonly List<Identifier> changed = new List<Identifier>();

    private Groups Make()
    {
        Groups groups = new Groups();
        foreach (string g in new[] { "g1", "g2" })
        {
            Group group = new Group(new GroupId(g), g);
            group.Pages.AddRange(new[] { "a", "b", "c" }.Select(p => new Page(new PageId(g + p), p)));
            groups.Add(group);
        }
        groups.ItemChanged += (sender, e) => changed.Add(e.Id);
        return groups;
    }

    private static string Order(Groups groups)
    {
        return string.Join(",", groups.GetSortedPageIds().Select(id => id.IdString));
    }

    [Fact]
    public void MovePageLandsAtItsPositionAfterTheMove()
    {
        Groups groups = Make();
        groups.MovePage(new GroupId("g1"), 0, new GroupId("g1"), 2);
        Assert.Equal("g1b,g1c,g1a,g2a,g2b,g2c", Order(groups));
        groups.MovePage(new GroupId("g2"), 2, new GroupId("g1"), 0);
        Assert.Equal("g2c,g1b,g1c,g1a,g2a,g2b", Order(groups));
        Assert.Equal(new Identifier[] { new PageId("g1a"), new PageId("g2c") }, changed);
    }

    [Fact]
    public void GroupEditsReorderTheDocument()
    {
        Groups groups = Make();
        groups.MoveGroup(0, 1);
        Assert.Equal("g2a,g2b,g2c,g1a,g1b,g1c", Order(groups));
        groups.RemovePage(new GroupId("g1"), 1);
        groups.InsertPage(new GroupId("g2"), 1, new Page(new PageId("g2d"), "d"));
        Assert.Equal("g2a,g2d,g2b,g2c,g1a,g1c", Order(groups));
        groups.RemoveGroup(0);
        groups.InsertGroup(1, new Group(new GroupId("g3"), "g3"));
        Assert.Equal("g1a,g1c", Order(groups));
        Assert.Equal(new Identifier[] { new GroupId("g1"), new PageId("g1b"), new PageId("g2d"), new GroupId("g2"), new GroupId("g3") }, changed);
    }

    [Fact]
    public void FindTakesANewButEqualId()
    {
        Groups groups = Make();
        Assert.Equal("b", groups.FindPage(new PageId("g2b")).Title);
        Assert.Null(groups.FindPage(new PageId("g3a")));
        Assert.Null(groups.FindGroup(new GroupId("g3")));
        Assert.NotEqual<Identifier>(new PageId("g1"), new GroupId("g1"));
    }

    [Fact]
    public void NewTitleRaisesPropertyChanged()
    {
        Page page = new Page(new PageId("p"), "old");
        PageId raised = null;
        page.PropertyChanged += (sender, e) => raised = e.PageId;
        page.Title = "new";
        Assert.Equal(new PageId("p"), raised);
    }
}
