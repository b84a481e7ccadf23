/*
 * Checks how ModuleGroup.Populate turns a flat list into a tree. An entry "+:Name" opens a nested
 * group and "-" closes the current group. Any other entry becomes a ModuleItem, split at its last
 * carriage return into a display name and a unique id.
 */
using System.Collections.Generic;
using System.Linq;
using CalviVia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The module browser's tree, built from the engine's flat list of entries.
    /// </summary>
    public class ModuleGroupTests
    {
        [Fact]
        public void PopulateNestsGroupsAndSplitsEntriesAtTheLastReturn()
        {
            var root = new ModuleGroup("");
            // Traced: Special opens inside Filters, and the two "-" entries close Special and then
            // Filters, so Controls lands back at the root and the last "-" closes it.
            root.Populate(new List<string>
            {
                "+:Filters", "Filter\rSE Filter", "+:Special", "Odd\rName\rSE Odd", "-", "-", "+:Controls", "Slider\rSE Slider", "-"
            });

            Assert.Equal(new[] { "Filters", "Controls" }, root.Children.Select(c => c.Name));
            var filters = root.Children[0].Children;
            Assert.Equal("Filter", filters[0].Name);
            Assert.Equal("SE Filter", ((ModuleItem)filters[0]).UniqueId);
            var special = Assert.IsType<ModuleGroup>(filters[1]);
            var odd = Assert.IsType<ModuleItem>(special.Children.Single());
            Assert.Equal("Odd\rName", odd.Name);
            Assert.Equal("SE Odd", odd.UniqueId);
            Assert.Empty(odd.Children);
            Assert.Equal("SE Slider", ((ModuleItem)root.Children[1].Children.Single()).UniqueId);
        }
    }
}
