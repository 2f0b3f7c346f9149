/*
 * Represents one building as a WPF Border whose details are plain properties, shown through a
 * child layout that must already exist: UpdateStatusBoxes colours three status squares,
 * UpdateThumbnail loads the first photo, and hovering rebuilds the tooltip. IsInCanvas switches
 * the card between a small margin size and a larger canvas size. The mouse handlers share
 * isDragging and dragStartPoint. A press captures the mouse, and crossing the system drag
 * threshold starts a WPF drag-and-drop that carries the card itself under the "BuildingLabel"
 * format; in the margin, releasing without moving starts that drag as well.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Bygdeinventering.Controls
{
    public class BuildingLabel : Border
    {
	    private const double MarginLabelWidth = 190;
    	private const double MarginLabelHeight = 100;
    	private const double CanvasLabelWidth = 360;
    	private const double CanvasLabelHeight = 120;
    	/// <summary>
    	/// Width kept free for the photo; UpdateThumbnail decodes images at 90 pixels so they fit
    	/// inside it.
    	/// </summary>
    	private const double ThumbnailColumnWidth = 100;

	    /// <summary>
	    /// Recorded on button-down in root-relative coordinates, so MouseMove must measure with
	    /// GetPosition(null) too for the distance to be meaningful.
	    /// </summary>
	    private Point dragStartPoint;
	    /// <summary>
	    /// True only between a press and either the release or the moment a drag-and-drop is
	    /// started.
	    /// </summary>
	    private bool isDragging;
		private bool isInCanvas;
		private DispatcherTimer? hoverTimer;

		private BuildingLabel? hoveringLabel;
		public event EventHandler<BuildingLabel>? HoverLinkRequest;

	   	public string LabelText { get; set; } = "";
    	public string ParentLabelId { get; set; } = "";
	    public string LabelId { get; set; } = "";
	    public Color GroupColor { get; set; }
	    public List<Line> ConnectedLines { get; set; }

	    public event EventHandler? PositionChanged;
	    public event EventHandler? DragStarted;
        public event EventHandler? DragEnded;

	    public string By { get; set; }
	    public int ByggId { get; set; }
	    public string PNamn { get; set; }
	    public string Fritext { get; set; }
	    public string AttGora { get; set; }
	    public bool Klar { get; set; }
	    public Color CustomBorderColor { get; set; } = Colors.DarkGray;
		public Color CustomBackgroundColor { get; set; } = Colors.WhiteSmoke;
	    public string Fran { get; set; }
	    public string Till { get; set; }

	    public List<Models.PhotoData> Photos { get; set; } = new List<Models.PhotoData>();

	    /// <summary>
	    /// Setting this resizes the card: the margin size is 190 by 100 with a 5 pixel gap around
	    /// it, and the canvas size is 360 by 120 with no gap, since canvas placement is by
	    /// coordinates.
	    /// </summary>
	    public bool IsInCanvas
	    {
	        get => isInCanvas;
	        set
	        {
	            isInCanvas = value;
	            if (!isInCanvas)
	            {
					Width = MarginLabelWidth;
	            	Height = MarginLabelHeight;
	            	Margin = new Thickness(5);
	            }
	            else
	            {
					Width = CanvasLabelWidth;
	            	Height = CanvasLabelHeight;
					Margin = new Thickness(0);
	            }
	        }
	    }

        public BuildingLabel(string labelText)
        {
            LabelText = labelText;
            ConnectedLines = new List<Line>();
            BorderThickness = new Thickness(3);
            Background = new SolidColorBrush(CustomBackgroundColor);
            BorderBrush = new SolidColorBrush(CustomBorderColor);
            IsInCanvas = false;
            AllowDrop = true;

            MouseLeftButtonDown += BuildingLabel_MouseLeftButtonDown;
            MouseLeftButtonUp += BuildingLabel_MouseLeftButtonUp;
            MouseMove += BuildingLabel_MouseMove;
            MouseEnter += BuildingLabel_MouseEnter;
            DragEnter += BuildingLabel_DragEnter;
            DragLeave += BuildingLabel_DragLeave;
            Drop += BuildingLabel_Drop;

            // Layouten som UpdateStatusBoxes och UpdateThumbnail letar efter
            var rootGrid = new Grid();
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ThumbnailColumnWidth) });

            var innerGrid = new Grid();
            innerGrid.RowDefinitions.Add(new RowDefinition());
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            innerGrid.Children.Add(new TextBlock { Text = labelText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) });

            // Klar, Fritext, Att göra
            var statusPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            for (int i = 0; i < 3; i++)
                statusPanel.Children.Add(new Border { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), BorderThickness = new Thickness(1), BorderBrush = Brushes.Gray });
            Grid.SetRow(statusPanel, 1);
            innerGrid.Children.Add(statusPanel);
            rootGrid.Children.Add(innerGrid);

            var thumbnailBorder = new Border { Name = "ThumbnailBorder", Margin = new Thickness(4) };
            Grid.SetColumn(thumbnailBorder, 1);
            rootGrid.Children.Add(thumbnailBorder);
            Child = rootGrid;
        }

		private void BuildingLabel_DragEnter(object sender, DragEventArgs e)
        {
            // Ett annat kort hålls över detta - länka när hover-timern slår till
            if (e.Data.GetData("BuildingLabel") is BuildingLabel draggedLabel && draggedLabel != this)
            {
                hoveringLabel = draggedLabel;
                Background = new SolidColorBrush(Colors.LightBlue);
                if (hoverTimer == null)
                {
                    hoverTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    hoverTimer.Tick += HoverTimer_Tick;
                }
                hoverTimer.Start();
            }
        }

        private void HoverTimer_Tick(object? sender, EventArgs e)
        {
            hoverTimer?.Stop();
            if (hoveringLabel != null)
                HoverLinkRequest?.Invoke(this, hoveringLabel);
        }

        private void BuildingLabel_DragLeave(object sender, DragEventArgs e)
        {
            hoverTimer?.Stop();
            hoveringLabel = null;
            Background = new SolidColorBrush(Colors.LightGray);
        }

        private void BuildingLabel_Drop(object sender, DragEventArgs e)
        {
            // Stoppa hover-timern om drop sker
            hoverTimer?.Stop();
            // Clearing the hover target together with the timer keeps a later tick from acting on
            // a stale card.
            hoveringLabel = null;
            // Återställ bakgrund
            Background = new SolidColorBrush(Colors.LightGray);
        }

        private void BuildingLabel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isDragging = true;
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving here even when
            // the pointer leaves the card mid-drag.
            dragStartPoint = e.GetPosition(null);
            this.CaptureMouse();

            if (isInCanvas)
            {
                // Etiketten i canvas - notifiera att drag startar
                DragStarted?.Invoke(this, EventArgs.Empty);
            }

            // Marking the event handled keeps the press from also reaching the parent.
            e.Handled = true;
        }

        private void BuildingLabel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only reached when the threshold was never crossed, because MouseMove clears
            // isDragging when it starts a drag; so DragEnded fires only for a press and release
            // without movement.
            if (isDragging)
            {
                isDragging = false;
                this.ReleaseMouseCapture();

                if (isInCanvas)
                {
                    // Etiketten i canvas - notifiera att drag avslutas
                    DragEnded?.Invoke(this, EventArgs.Empty);
                }

                if (!isInCanvas)
                {
                    // Etiketten i marginalen - starta DoDragDrop
                    var dataObject = new DataObject("BuildingLabel", this);
                    // In the margin a plain click also starts the drag, so the card can be placed
                    // without dragging past the threshold.
                    DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                }
            }
        }

        private void BuildingLabel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isDragging && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (isInCanvas)
                {
                    // Etiketten i canvas - starta DoDragDrop när musen flyttats tillräckligt
                    var currentPoint = e.GetPosition(null);
                    var distance = currentPoint - dragStartPoint;

                    // Either axis alone is enough: for example, if the horizontal threshold is 4
                    // pixels, moving 5 pixels sideways starts the drag while 3 pixels does not.
                    if (Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Avsluta detta mouse event
                        isDragging = false;
                        this.ReleaseMouseCapture();

                        // Starta DoDragDrop i stället
                        var dataObject = new DataObject("BuildingLabel", this);
                        DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                    }
                }
                else
                {
                    // Etiketten i marginalen - starta DoDragDrop för att lägga på canvas
                    var currentPoint = e.GetPosition(null);
                    // The subtraction runs the other way from the canvas branch, but Math.Abs
                    // makes the threshold test identical.
                    Vector distance = dragStartPoint - currentPoint;

                    if (Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Avsluta detta mouse event
                        isDragging = false;
                        this.ReleaseMouseCapture();

                        // Starta DoDragDrop i stället
                        var dataObject = new DataObject("BuildingLabel", this);
                        DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                    }
                }
            }
        }

	    public void SetGroupColor(Color color)
	    {
	        GroupColor = color;
	        // The border shows the group colour straight away, and GroupColor keeps it readable
	        // for other code.
	        BorderBrush = new SolidColorBrush(color);
	    }

	    public void UpdateStatusBoxes()
	    {
	        // Uppdatera boxes för Klar, Fritext, Att göra
	        if (Child is Grid rootGrid && rootGrid.Children.Count > 1)
	        {
	            // Searches the root grid for an inner grid holding a StackPanel with at least
	            // three children. Its first three Borders are taken as the done, notes and to-do
	            // boxes, in that order.
	            foreach (UIElement child in rootGrid.Children)
	            {
	                if (child is Grid innerGrid)
	                {
	                    foreach (UIElement innerChild in innerGrid.Children)
	                    {
	                        if (innerChild is StackPanel statusPanel && statusPanel.Children.Count >= 3)
	                        {
	                            // Klar box
	                            if (statusPanel.Children[0] is Border klarBox)
	                                klarBox.Background = Klar ? new SolidColorBrush(Colors.LimeGreen) : new SolidColorBrush(Colors.Transparent);
	                            // Fritext box
	                            if (statusPanel.Children[1] is Border fritextBox)
	                                fritextBox.Background = !string.IsNullOrWhiteSpace(Fritext) ? new SolidColorBrush(Colors.DodgerBlue) : new SolidColorBrush(Colors.Transparent);
	                            // Att göra box
	                            if (statusPanel.Children[2] is Border attGoraBox)
	                                attGoraBox.Background = !string.IsNullOrWhiteSpace(AttGora) ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Transparent);
	                            // Stops after the first matching panel, so only one set of boxes
	                            // is ever coloured; if no match is found the card is left
	                            // unchanged.
	                            return;
	                        }
	                    }
	                }
	            }
	        }
	    }

		private void BuildingLabel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// The text is rebuilt on every enter, so it always reflects the current property
			// values without any separate refresh call.
			var toolTipBuilder = new System.Text.StringBuilder();
			toolTipBuilder.AppendLine($"Namn: {LabelText}");
			if (!string.IsNullOrWhiteSpace(By))
				toolTipBuilder.AppendLine($"By: {By}");
			// Zero or a negative id is treated as not set and left out.
			if (ByggId > 0)
				toolTipBuilder.AppendLine($"Bygg-ID: {ByggId}");
			if (!string.IsNullOrWhiteSpace(PNamn))
				toolTipBuilder.AppendLine($"P-namn: {PNamn}");
			if (!string.IsNullOrWhiteSpace(Fran))
				toolTipBuilder.AppendLine($"Från: {Fran}");
			if (!string.IsNullOrWhiteSpace(Till))
				toolTipBuilder.AppendLine($"Till: {Till}");
			if (!string.IsNullOrWhiteSpace(AttGora))
				toolTipBuilder.AppendLine($"Att göra: {AttGora}");
			if (!string.IsNullOrWhiteSpace(Fritext))
				toolTipBuilder.AppendLine($"Fritext: {Fritext}");
			toolTipBuilder.AppendLine($"Status: {(Klar ? "Klar \u2713" : "Ej klar")}");

			// Every line ends with a newline, so TrimEnd removes only the trailing one after the
			// status line.
			this.ToolTip = toolTipBuilder.ToString().TrimEnd();
		}

		public void UpdateThumbnail()
		{
			// Find the Border for thumbnail in the grid
			if (Child is Grid rootGrid && rootGrid.Children.Count > 0)
			{
				Border? thumbBorder = null;
				foreach (UIElement child in rootGrid.Children)
				{
					// Only direct children of the root grid are searched, and the match is made by
					// the element name "ThumbnailBorder".
					if (child is Border b && b.Name == "ThumbnailBorder")
					{
						thumbBorder = b;
						break;
					}
				}

				if (thumbBorder != null && Photos.Count > 0)
				{
					try
					{
						var firstPhoto = Photos[0];
						var bitmapImage = new BitmapImage();
						bitmapImage.BeginInit();
						// A relative or malformed path makes the Uri constructor throw; the catch
						// below then leaves the thumbnail empty.
						bitmapImage.UriSource = new Uri(firstPhoto.ImagePath, UriKind.Absolute);
						bitmapImage.DecodePixelWidth = 90;
						// OnLoad reads the whole image during EndInit, so the file is not kept
						// open afterwards.
						bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
						bitmapImage.EndInit();

						var imgControl = new Image
						{
							Source = bitmapImage,
							Stretch = Stretch.Uniform
						};
						thumbBorder.Child = imgControl;
					}
					catch
					{
						thumbBorder.Child = null;
					}
				}
				else if (thumbBorder != null)
				{
					// With no photos the old image is removed, so a card whose photos were cleared
					// stops showing one.
					thumbBorder.Child = null;
				}
			}
		}
    }
}
