/*
 * Menu entry entity keyed by a string id; Child holds nested entries, so menus form a tree of any
 * depth.
 */
using Abp.Domain.Entities;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Navigation
{
    public class ViewMenus: Entity<string>
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Link { get; set; }
        public string Path { get; set; }
        public string Param { get; set; }
        public string Target { get; set; }
        public bool IsVisible { get; set; }
        public IList<ViewMenus> Child { get; set; }
    }
}
