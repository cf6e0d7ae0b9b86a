namespace RalsaLio.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using RalsaLio.ViewModels;

    /// <summary>
    /// Interaction logic for ThreeDimensional.xaml
    /// </summary>
    public partial class ThreeDimensional : UserControl
    {
        public ThreeDimensional()
        {
            this.InitializeComponent();

            // Subscribe to the DependencyPropertyChanged event
            this.IsVisibleChanged += this.ThreeDimensional_IsVisibleChanged;
            this.Loaded += this.ThreeDimensional_Loaded;
        }

        /// <summary>
        /// Loaded pushes the current visibility so the view model starts in step even when
        /// IsVisibleChanged does not fire before the first layout.
        /// </summary>
        private void ThreeDimensional_Loaded(object sender, RoutedEventArgs e)
        {
            // Check if the DataContext is an instance of ThreeDimensionalViewModel
            if (this.DataContext is ThreeDimensionalViewModel viewModel)
            {
                viewModel.IsViewVisible = this.IsVisible;
            }
        }

        /// <summary>
        /// Keeps IsViewVisible in sync whenever the control is shown or hidden; does nothing when
        /// the DataContext is not a ThreeDimensionalViewModel.
        /// </summary>
        private void ThreeDimensional_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Check if the DataContext is an instance of ThreeDimensionalViewModel
            if (this.DataContext is ThreeDimensionalViewModel viewModel)
            {
                viewModel.IsViewVisible = this.IsVisible;
            }
        }

        private void ZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            // Animates the camera to fit all visible geometry over 1000 milliseconds.
            this.helixViewport.ZoomExtents(1000);
        }
    }
}
