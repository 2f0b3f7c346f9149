/*
 * Holds the list of By records and the id of the selected one, which may be null.
 */
using System.Collections.Generic;

namespace Bygdeinventering.Models
{
    public class ApplicationState
    {
        public List<By> Byar { get; set; } = new List<By>();
        public int? SelectedById { get; set; }
    }
}
