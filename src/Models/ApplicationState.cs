/*
 * Holds the list of By records and the id of the selected one, which may be null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Bygdeinventering.Models
{
    public class ApplicationState
    {
        public List<By> Byar { get; set; } = new List<By>();
        public int? SelectedById { get; set; }

        /// <summary>
        /// Reads the whole state from a JSON file; a file that does not exist gives an empty state.
        /// </summary>
        public static ApplicationState Load(string path)
        {
            if (!File.Exists(path))
                return new ApplicationState();
            return JsonSerializer.Deserialize<ApplicationState>(File.ReadAllText(path)) ?? new ApplicationState();
        }

        /// <summary>
        /// Writes the whole state as JSON, creating the folder first.
        /// </summary>
        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.WriteAllText(path, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Adds the villages and buildings of the Ort rows that are not here yet, matched by By
        /// name and ByggId; buildings already here stay untouched. Returns how many were added.
        /// </summary>
        public int ImportOrt(IEnumerable<Ort> rows)
        {
            int added = 0;
            foreach (var group in rows.GroupBy(o => o.By))
            {
                var by = Byar.FirstOrDefault(b => b.Namn == group.Key);
                if (by == null)
                {
                    by = new By { Id = Byar.Count == 0 ? 1 : Byar.Max(b => b.Id) + 1, Namn = group.Key };
                    Byar.Add(by);
                }

                foreach (var ort in group)
                {
                    if (by.Buildings.Any(b => b.ByggId == ort.ByggId))
                        continue;
                    by.Buildings.Add(new BuildingData
                    {
                        LabelId = Guid.NewGuid().ToString(),
                        LabelText = ort.PNamn,
                        By = ort.By,
                        ByggId = ort.ByggId,
                        PNamn = ort.PNamn
                    });
                    added++;
                }
            }

            SelectedById ??= Byar.FirstOrDefault()?.Id;
            return added;
        }
    }
}
