/*
 * Entity mapped to the Ort table; the defaults keep the required By and PNamn columns from getting
 * null.
 */
namespace Bygdeinventering.Models
{
    public class Ort
    {
        public int Id { get; set; }
        public string By { get; set; } = string.Empty;
        public int ByggId { get; set; }
        public string PNamn { get; set; } = string.Empty;
    }
}
