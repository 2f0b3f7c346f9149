/*
 * Groups a By's buildings and the links between them; both lists start empty rather than null.
 */
using System.Collections.Generic;

namespace Bygdeinventering.Models
{
    public class By
    {
        public int Id { get; set; }
        public string Namn { get; set; } = string.Empty;
        public List<BuildingData> Buildings { get; set; } = new List<BuildingData>();
        public List<BuildingLinkData> Links { get; set; } = new List<BuildingLinkData>();
    }
}
