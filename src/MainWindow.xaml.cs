/*
 * The main window: the village list and the import on top, the margin of cards not yet placed on
 * the left, the canvas in the middle and the details of the selected card on the right. The work
 * is an ApplicationState, loaded from the state file at start and saved on closing. The cards
 * shown are BuildingLabels made from the shown village's BuildingData; WriteBack copies them back
 * into it before another village is shown, the state is imported into, or the state is saved.
 */
using Bygdeinventering.Controls;
using Bygdeinventering.Data;
using Bygdeinventering.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.IO.Path;

namespace Bygdeinventering
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The state file lives in the user's roaming application data folder; the same path is
        /// read in the constructor and written in Window_Closing.
        /// </summary>
        private static readonly string StatePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bygdeinventering", "byinventering.json");

        /// <summary>
        /// The state is loaded once and never replaced, so imports and edits change this one object
        /// in place.
        /// </summary>
        private readonly ApplicationState state;
        /// <summary>
        /// The village whose cards are on screen, null until the first one is shown; WriteBack uses
        /// it to find the BuildingData to update, so it must still name the old village when ShowBy
        /// calls WriteBack.
        /// </summary>
        private By? shownBy;
        /// <summary>
        /// The card the details panel edits; null disables the panel.
        /// </summary>
        private BuildingLabel? selectedLabel;

        public MainWindow()
        {
            InitializeComponent();
            state = ApplicationState.Load(StatePath);
            // This runs after Load because the village list binds to state.Byar.
            RefreshByar();
        }

        /// <summary>
        /// Fills the village list anew and selects the village that SelectedById names, which
        /// shows it through CmbByar_SelectionChanged.
        /// </summary>
        private void RefreshByar()
        {
            // Clearing ItemsSource first makes the list read state.Byar again, because assigning
            // the same list instance would not count as a change and villages added by ImportOrt
            // would not appear.
            cmbByar.ItemsSource = null;
            cmbByar.ItemsSource = state.Byar;
            // If SelectedById is null or names no village, FirstOrDefault gives null and no
            // village is selected.
            cmbByar.SelectedItem = state.Byar.FirstOrDefault(b => b.Id == state.SelectedById);
        }

        private void CmbByar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern skips a null selection, which happens when RefreshByar clears
            // ItemsSource.
            if (cmbByar.SelectedItem is By by)
                ShowBy(by);
        }

        private void ShowBy(By by)
        {
            // The old cards must be copied back before they are removed and shownBy is replaced,
            // or their edits and positions would be lost; on the first call shownBy is null and
            // WriteBack does nothing.
            WriteBack();
            // Clearing the selection keeps the details panel from editing a card that is about to
            // be removed.
            SelectLabel(null);
            marginPanel.Children.Clear();
            // This also removes the old link lines, which are children of the canvas.
            buildingCanvas.Children.Clear();
            shownBy = by;
            state.SelectedById = by.Id;

            // Each BuildingData gets a new card, which goes on the canvas at its saved position
            // when IsInCanvas is set and into the margin otherwise.
            foreach (var data in by.Buildings)
            {
                var label = CreateLabel(data);
                if (data.IsInCanvas)
                {
                    Canvas.SetLeft(label, data.CanvasLeft);
                    Canvas.SetTop(label, data.CanvasTop);
                    buildingCanvas.Children.Add(label);
                }
                else
                {
                    marginPanel.Children.Add(label);
                }
            }
            // Links are drawn last because DrawLinks only finds cards that are already on the
            // canvas.
            DrawLinks();
        }

        private BuildingLabel CreateLabel(BuildingData data)
        {
            // A null ParentLabelId becomes an empty string on the card, and WriteBack stores that
            // empty string back.
            var label = new BuildingLabel(data.LabelText)
            {
                LabelId = data.LabelId,
                ParentLabelId = data.ParentLabelId ?? "",
                By = data.By,
                ByggId = data.ByggId,
                PNamn = data.PNamn,
                Fritext = data.Fritext,
                AttGora = data.AttGora,
                Fran = data.Fran,
                Till = data.Till,
                Klar = data.Klar,
                IsInCanvas = data.IsInCanvas,
                CustomBorderColor = ToColor(data.BorderColorHex),
                CustomBackgroundColor = ToColor(data.BackgroundColorHex),
                Photos = data.Photos
            };
            label.Background = new SolidColorBrush(label.CustomBackgroundColor);
            // These calls come after the initializer so they work on the values just copied in.
            label.SetGroupColor(ToColor(data.GroupColorHex));
            label.UpdateStatusBoxes();
            label.UpdateThumbnail();

            // Either the start or the end of a drag makes this card the selected one through
            // Label_Selected.
            label.DragStarted += Label_Selected;
            label.DragEnded += Label_Selected;
            label.HoverLinkRequest += Label_HoverLinkRequest;
            return label;
        }

        /// <summary>
        /// ConvertFromString parses colour text such as "#FF00FF00" (alpha, red, green, blue) and
        /// throws on text it cannot parse, so every stored colour must be valid colour text.
        /// </summary>
        private static Color ToColor(string hex) => (Color)ColorConverter.ConvertFromString(hex);

        /// <summary>
        /// Copies the shown cards back into the BuildingData of the village they came from.
        /// </summary>
        private void WriteBack()
        {
            // With no village shown there are no cards to copy.
            if (shownBy == null) return;

            // Cards from both the margin and the canvas are copied, and OfType skips the link
            // lines on the canvas.
            foreach (var label in marginPanel.Children.OfType<BuildingLabel>().Concat(buildingCanvas.Children.OfType<BuildingLabel>()))
            {
                // First throws if no BuildingData has the card's LabelId; ShowBy makes every card
                // from an entry in shownBy.Buildings, so each card finds its source.
                var data = shownBy.Buildings.First(b => b.LabelId == label.LabelId);
                data.ParentLabelId = label.ParentLabelId;
                data.LabelText = label.LabelText;
                data.By = label.By;
                data.ByggId = label.ByggId;
                data.PNamn = label.PNamn;
                data.Fritext = label.Fritext;
                data.AttGora = label.AttGora;
                data.Fran = label.Fran;
                data.Till = label.Till;
                data.Klar = label.Klar;
                data.IsInCanvas = label.IsInCanvas;
                // Only canvas cards have a position to read; a card in the margin leaves
                // CanvasLeft and CanvasTop as they were.
                if (label.IsInCanvas)
                {
                    data.CanvasLeft = Canvas.GetLeft(label);
                    data.CanvasTop = Canvas.GetTop(label);
                }
                // Color.ToString gives "#AARRGGBB" text, which ToColor reads back in CreateLabel.
                data.GroupColorHex = label.GroupColor.ToString();
                data.BorderColorHex = label.CustomBorderColor.ToString();
                data.BackgroundColorHex = label.CustomBackgroundColor.ToString();
                data.Photos = label.Photos;
            }
        }

        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The using declaration disposes the context when the try block ends, including
                // when it throws.
                using var db = new ByinventeringContext();
                // Migrate applies any pending migrations, which creates the Ort table if it is
                // missing, before any rows are read.
                db.Database.Migrate();
                // ImportOrt returns the number of buildings it added; the tests show it adds only
                // new ones and keeps existing BuildingData and their edits.
                int added = state.ImportOrt(db.Ort);
                // Rebinding shows any new villages and selects the saved village again, which
                // shows it anew through ShowBy.
                RefreshByar();
                MessageBox.Show($"{added} nya byggnader hämtades.", "Hämta från databasen", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreachable database, ends up here as a message instead
                // of closing the window.
                MessageBox.Show($"Kunde inte hämta från databasen: {ex.Message}", "Fel", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BuildingCanvas_Drop(object sender, DragEventArgs e)
        {
            // Only a drop carrying a BuildingLabel under the "BuildingLabel" format is handled;
            // anything else is ignored.
            if (e.Data.GetData("BuildingLabel") is not BuildingLabel label) return;

            // A card taken from the margin must be removed from the margin before it is added to
            // the canvas, because a WPF element can belong to only one panel at a time.
            if (!label.IsInCanvas)
            {
                // Från marginalen till canvas
                marginPanel.Children.Remove(label);
                label.IsInCanvas = true;
                buildingCanvas.Children.Add(label);
            }
            // The drop point becomes the card's top-left corner; a card that is already on the
            // canvas is simply moved there.
            var dropPoint = e.GetPosition(buildingCanvas);
            Canvas.SetLeft(label, dropPoint.X);
            Canvas.SetTop(label, dropPoint.Y);
            // Line ends depend on card positions, so the links are redrawn after every drop.
            DrawLinks();
        }

        /// <summary>
        /// Sender is the card held over, the argument the card dragged onto it.
        /// </summary>
        private void Label_HoverLinkRequest(object? sender, BuildingLabel draggedLabel)
        {
            if (sender is not BuildingLabel targetLabel || shownBy == null) return;
            // The duplicate check treats links as undirected: an existing link from B to A blocks
            // a new link from A to B.
            if (shownBy.Links.Any(l => (l.SourceLabelId == draggedLabel.LabelId && l.TargetLabelId == targetLabel.LabelId) ||
                                       (l.SourceLabelId == targetLabel.LabelId && l.TargetLabelId == draggedLabel.LabelId)))
                return;

            // The new link takes the target's group colour, and the dragged card takes the same
            // colour below.
            shownBy.Links.Add(new BuildingLinkData
            {
                SourceLabelId = draggedLabel.LabelId,
                TargetLabelId = targetLabel.LabelId,
                ColorHex = targetLabel.GroupColor.ToString()
            });
            // The dragged card becomes a child of the card it was held over.
            draggedLabel.ParentLabelId = targetLabel.LabelId;
            draggedLabel.SetGroupColor(targetLabel.GroupColor);
            DrawLinks();
        }

        /// <summary>
        /// Draws the shown village's links anew, centre to centre behind the cards, for each link
        /// whose two cards stand on the canvas.
        /// </summary>
        private void DrawLinks()
        {
            // The snapshot allows lines to be removed from Children during the loop and is also
            // used to look up link ends below.
            var labels = buildingCanvas.Children.OfType<BuildingLabel>().ToList();
            foreach (var label in labels)
            {
                foreach (var oldLine in label.ConnectedLines)
                    buildingCanvas.Children.Remove(oldLine);
                label.ConnectedLines.Clear();
            }
            // Old lines are cleared even when no village is shown.
            if (shownBy == null) return;

            foreach (var link in shownBy.Links)
            {
                var source = labels.FirstOrDefault(l => l.LabelId == link.SourceLabelId);
                var target = labels.FirstOrDefault(l => l.LabelId == link.TargetLabelId);
                // A link with either card still in the margin is not drawn; it appears once both
                // cards are on the canvas.
                if (source == null || target == null) continue;

                // Each end sits at a card's centre; for example, Left 100 and Width 120 give X
                // 160.
                var line = new Line
                {
                    X1 = Canvas.GetLeft(source) + source.Width / 2,
                    Y1 = Canvas.GetTop(source) + source.Height / 2,
                    X2 = Canvas.GetLeft(target) + target.Width / 2,
                    Y2 = Canvas.GetTop(target) + target.Height / 2,
                    Stroke = new SolidColorBrush(ToColor(link.ColorHex)),
                    StrokeThickness = 2
                };
                // Z-index -1 puts the line behind the cards, which keep the default of 0.
                Panel.SetZIndex(line, -1);
                buildingCanvas.Children.Add(line);
                source.ConnectedLines.Add(line);
                target.ConnectedLines.Add(line);
            }
        }

        private void Label_Selected(object? sender, EventArgs e)
        {
            SelectLabel(sender as BuildingLabel);
        }

        private void SelectLabel(BuildingLabel? label)
        {
            selectedLabel = label;
            detailsPanel.IsEnabled = label != null;
            txtName.Text = label?.LabelText ?? "";
            // A null label gives null here, which compares unequal to true and leaves the box
            // unchecked.
            chkKlar.IsChecked = label?.Klar == true;
            txtFritext.Text = label?.Fritext ?? "";
            txtAttGora.Text = label?.AttGora ?? "";
            txtFran.Text = label?.Fran ?? "";
            txtTill.Text = label?.Till ?? "";
        }

        /// <summary>
        /// Panel edits reach the card only here; SelectLabel overwrites the boxes when another card
        /// is selected.
        /// </summary>
        private void BtnSpara_Click(object sender, RoutedEventArgs e)
        {
            if (selectedLabel == null) return;
            selectedLabel.Klar = chkKlar.IsChecked == true;
            selectedLabel.Fritext = txtFritext.Text;
            selectedLabel.AttGora = txtAttGora.Text;
            selectedLabel.Fran = txtFran.Text;
            selectedLabel.Till = txtTill.Text;
            // The status boxes are refreshed because Klar and the text fields may have changed.
            selectedLabel.UpdateStatusBoxes();
        }

        private void BtnAddPhotos_Click(object sender, RoutedEventArgs e)
        {
            if (selectedLabel == null) return;
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "Bilder|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff"
            };
            // ShowDialog returns false when the dialog is cancelled or closed, and then nothing is
            // added.
            if (dialog.ShowDialog(this) != true) return;

            foreach (var file in dialog.FileNames)
                selectedLabel.Photos.Add(new PhotoData { ImagePath = file, Caption = Path.GetFileName(file) });
            selectedLabel.UpdateThumbnail();
        }

        private void BtnShowPhotos_Click(object sender, RoutedEventArgs e)
        {
            if (selectedLabel == null) return;
            // The photo viewer is modal and owned by this window.
            new PhotoViewerWindow(selectedLabel.Photos) { Owner = this }.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cards are copied back first so that the edits on screen reach the state before it is
            // written.
            WriteBack();
            state.Save(StatePath);
        }
    }
}
