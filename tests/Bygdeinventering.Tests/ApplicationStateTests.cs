/*
 * Tests ApplicationState in memory and on disk. A saved state loads back with its selection,
 * building fields, photo and link, and loading a missing file gives an empty state. Importing Ort
 * rows adds only buildings not already present and keeps existing BuildingData objects with their
 * edits. An import whose row sequence throws partway leaves no villages and no selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bygdeinventering.Models;
using Xunit;

namespace Bygdeinventering.Tests
{
    public class ApplicationStateTests
    {
        [Fact]
        public void SaveThenLoadKeepsTheWork()
        {
            // A random folder name means that no file from an earlier run can be read back.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "byinventering.json");
            var state = new ApplicationState { SelectedById = 2 };
            var by = new By { Id = 2, Namn = "Norrby" };
            by.Buildings.Add(new BuildingData
            {
                LabelId = "a", ParentLabelId = "b", ByggId = 7, LabelText = "Ladan", Fritext = "Nytt tak",
                AttGora = "Mät", Fran = "1850", Till = "1900", Klar = true, IsInCanvas = true,
                CanvasLeft = 12.5, CanvasTop = 40, GroupColorHex = "#FF00FF00",
                Photos = { new PhotoData { ImagePath = "/tmp/a.jpg", Caption = "a.jpg" } }
            });
            by.Links.Add(new BuildingLinkData { SourceLabelId = "a", TargetLabelId = "b", ColorHex = "#FF00FF00" });
            state.Byar.Add(by);

            state.Save(path);
            var loaded = ApplicationState.Load(path);

            Assert.Equal(2, loaded.SelectedById);
            var building = Assert.Single(Assert.Single(loaded.Byar).Buildings);
            Assert.Equal(("b", 7, "Nytt tak", "Mät", "1850", "1900", true), (building.ParentLabelId, building.ByggId, building.Fritext, building.AttGora, building.Fran, building.Till, building.Klar));
            Assert.Equal((true, 12.5, 40.0, "#FF00FF00"), (building.IsInCanvas, building.CanvasLeft, building.CanvasTop, building.GroupColorHex));
            Assert.Equal("/tmp/a.jpg", Assert.Single(building.Photos).ImagePath);
            Assert.Equal("b", Assert.Single(loaded.Byar[0].Links).TargetLabelId);

            // Loading a path that does not exist gives an empty state instead of throwing.
            Assert.Empty(ApplicationState.Load(path + ".saknas").Byar);
        }

        [Fact]
        public void ImportAddsOnlyWhatIsNew()
        {
            var state = new ApplicationState();
            var rows = new List<Ort>
            {
                new Ort { By = "Norrby", ByggId = 1, PNamn = "Ladan" },
                new Ort { By = "Norrby", ByggId = 2, PNamn = "Smedjan" },
                new Ort { By = "Söderby", ByggId = 1, PNamn = "Kvarnen" }
            };

            // Three rows in two villages add three buildings; the villages keep row order with
            // distinct Ids, and the first one becomes the selected village.
            Assert.Equal(3, state.ImportOrt(rows));
            Assert.Equal(new[] { "Norrby", "Söderby" }, state.Byar.ConvertAll(b => b.Namn));
            Assert.Equal(state.Byar[0].Id, state.SelectedById);
            Assert.NotEqual(state.Byar[0].Id, state.Byar[1].Id);
            var ladan = state.Byar[0].Buildings[0];
            Assert.Equal(("Ladan", "Norrby", "Ladan", false), (ladan.LabelText, ladan.By, ladan.PNamn, ladan.IsInCanvas));
            ladan.Fritext = "Nytt tak";

            rows.Add(new Ort { By = "Söderby", ByggId = 2, PNamn = "Bagarstugan" });
            // Importing all four rows again adds only the new one, and the edited Ladan stays the
            // same object with its Fritext.
            Assert.Equal(1, state.ImportOrt(rows));
            Assert.Equal(2, state.Byar.Count);
            Assert.Equal(2, state.Byar[1].Buildings.Count);
            Assert.Same(ladan, state.Byar[0].Buildings[0]);
            Assert.Equal("Nytt tak", ladan.Fritext);
        }

        [Fact]
        public void ImportThatFailsLeavesTheWorkAsItWas()
        {
            var state = new ApplicationState();

            // RowsThenFailure yields one row and then throws while being enumerated, like a
            // database that fails partway through.
            Assert.Throws<InvalidOperationException>(() => state.ImportOrt(RowsThenFailure()));

            // The row read before the failure left nothing behind, so the import applies all of
            // its rows or none.
            Assert.Empty(state.Byar);
            Assert.Null(state.SelectedById);
        }

        private static IEnumerable<Ort> RowsThenFailure()
        {
            yield return new Ort { By = "Norrby", ByggId = 1, PNamn = "Ladan" };
            throw new InvalidOperationException("Databasen svarar inte");
        }
    }
}
