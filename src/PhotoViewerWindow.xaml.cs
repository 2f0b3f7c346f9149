/*
 * Shows one photo at a time from a list passed in by the caller, with its caption, a position
 * counter and previous/next buttons, and lets the user zoom and print. The constructor stores the
 * list and start index, then LoadCurrentPhoto draws the photo at currentIndex. Navigation changes
 * the index and reloads, which also resets zoom to 1.0. The zoom handlers only change currentZoom
 * and call ApplyZoom, which resizes the image element so the ScrollViewer can scroll.
 */
using Bygdeinventering.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bygdeinventering
{
    public partial class PhotoViewerWindow : Window
    {
        private List<PhotoData> photos;
        private int currentIndex;
        /// <summary>
        /// Scale against the source size; exactly 1.0 means fit to the window, and any other value
        /// makes ApplyZoom set an explicit size.
        /// </summary>
        private double currentZoom = 1.0;

        public PhotoViewerWindow(List<PhotoData> photoList, int startIndex = 0)
        {
            InitializeComponent();
            photos = photoList;
            currentIndex = startIndex;
            // Runs after InitializeComponent because it writes to the named controls.
            LoadCurrentPhoto();
        }

        private void LoadCurrentPhoto()
        {
            // An empty list leaves the window blank; otherwise currentIndex must lie in
            // 0..Count-1, which the navigation guards keep.
            if (photos.Count == 0) return;

            var photo = photos[currentIndex];

            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                // A relative path makes the Uri constructor throw, and the catch below reports it.
                bmp.UriSource = new Uri(photo.ImagePath, UriKind.Absolute);
                // CacheOption.OnLoad gör att filen släpps direkt efter att bilden laddats in
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();

                photoImage.Source = bmp;
                
                // Återställ till att fylla ut
                photoImage.Stretch = Stretch.Uniform;
                // NaN means auto size, so the element follows the window again after a zoomed
                // photo.
                photoImage.Width = double.NaN;
                photoImage.Height = double.NaN;

                txtCaption.Text = photo.Caption;
                txtPhotoIndex.Text = $"{currentIndex + 1} / {photos.Count}";

                // With 3 photos at index 2, Previous is on and Next is off; a single photo
                // disables both.
                btnPrevious.IsEnabled = currentIndex > 0;
                btnNext.IsEnabled = currentIndex < photos.Count - 1;

                currentZoom = 1.0;
            }
            catch (Exception ex)
            {
                // On failure the earlier image, caption and counter stay on screen.
                MessageBox.Show($"Kunde inte ladda bild: {ex.Message}", "Fel", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ApplyZoom()
        {
            // Only exactly 1.0 returns to fit mode, which is what Reset relies on.
            if (photoImage.Source != null && currentZoom != 1.0)
            {
                // Låt bilden växa sig större än fönstret med scrollrutan
                photoImage.Stretch = Stretch.Uniform;
                // Source size is in device-independent units; a 1000-wide source at zoom 1.2 gives
                // a 1200-wide element, so horizontal scrolling appears.
                photoImage.Width = photoImage.Source.Width * currentZoom;
                photoImage.Height = photoImage.Source.Height * currentZoom;
            }
            else
            {
                photoImage.Stretch = Stretch.Uniform;
                photoImage.Width = double.NaN;
                photoImage.Height = double.NaN;
            }
        }

        private void BtnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // This guard also covers the Left key, which calls this handler directly.
            if (currentIndex > 0)
            {
                currentIndex--;
                LoadCurrentPhoto();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (currentIndex < photos.Count - 1)
            {
                currentIndex++;
                LoadCurrentPhoto();
            }
        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            currentZoom *= 1.2;
            ApplyZoom();
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            currentZoom /= 1.2;
            // From 1.0, thirteen clicks give about 0.093, which is raised to the 0.1 floor.
            if (currentZoom < 0.1) currentZoom = 0.1;
            ApplyZoom();
        }

        private void BtnZoomReset_Click(object sender, RoutedEventArgs e)
        {
            currentZoom = 1.0;
            ApplyZoom();
        }

        private void PhotoImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any non-positive delta zooms out; wheel steps are 10% against 20% for the buttons.
            if (e.Delta > 0)
            {
                currentZoom *= 1.1;
            }
            else
            {
                currentZoom /= 1.1;
                if (currentZoom < 0.1) currentZoom = 0.1;
            }
            ApplyZoom();
            // Marking the event handled keeps the ScrollViewer from also scrolling on the same
            // wheel turn.
            e.Handled = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                BtnPrevious_Click(sender, e);
            }
            else if (e.Key == Key.Right)
            {
                BtnNext_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog pd = new PrintDialog();
                if (pd.ShowDialog() == true)
                {
                    // Only the Image element is printed, not the caption.
                    pd.PrintVisual(photoImage, "Fotoutskrift");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Kunde inte skriva ut: {ex.Message}", "Fel", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
