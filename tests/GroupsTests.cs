/*
 * Builds two groups, g and h, each with pages a, b and c, giving ids such as ga. It records
 * ItemChanged ids only after setup, so only the edits under test appear.
 */
using System.Collections.Generic;
using System.Linq;
using libPageSorter2.DataTypes;
using Xunit;

public class GroupsTests
{
    private readonly List<Identifier> changed = new();
    private readonly Groups groups = new();

    public GroupsTests()
    {
        foreach (string g in new[] { "g", "h" })
        {
            groups.Add(new Group(new GroupId(g), g));
            groups[^1].Pages.AddRange("abc".Select(p => new Page(new PageId(g + p), p.ToString())));
        }
        groups.ItemChanged += (sender, e) => changed.Add(e.Id);
    }

    private string Order() => string.Join(",", groups.GetSortedPageIds().Select(id => id.IdString));

    [Fact]
    public void MovePageLandsAtItsPositionAfterTheMove()
    {
        groups.MovePage(new GroupId("g"), 0, new GroupId("g"), 2);
        // After the first move, g is gb, gc, ga; hc then goes to the front of g, leaving h with
        // ha, hb.
        groups.MovePage(new GroupId("h"), 2, new GroupId("g"), 0);
        Assert.Equal("hc,gb,gc,ga,ha,hb", Order());
        Assert.Equal(new[] { new PageId("ga"), new PageId("hc") }, changed);
    }

    [Fact]
    public void GroupEditsReorderTheDocument()
    {
        groups.MoveGroup(0, 1);
        // After MoveGroup the order is h, g, and index 1 of g is gb.
        groups.RemovePage(new GroupId("g"), 1);
        groups.InsertPage(new GroupId("h"), 1, new Page(new PageId("hd"), "d"));
        Assert.Equal("ha,hd,hb,hc,ga,gc", Order());
        groups.RemoveGroup(0);
        groups.InsertGroup(0, new Group(new GroupId("i"), "i"));
        // One id per edit, in call order.
        Assert.Equal(new Identifier[] { new GroupId("g"), new PageId("gb"), new PageId("hd"), new GroupId("h"), new GroupId("i") }, changed);
    }

    [Fact]
    public void RenameThroughANewButEqualIdRaisesPropertyChanged()
    {
        // Found with a newly built PageId, so the lookup depends on ids being equal by value.
        Page page = groups.FindPage(new PageId("hb"));
        page.PropertyChanged += (sender, e) => changed.Add(e.PageId);
        page.Title = "new";
        Assert.Equal(new[] { new PageId("hb") }, changed);
        Assert.Null(groups.FindGroup(new GroupId("i")));
    }
}
