/*
 * Keeps TubesViewModel.IsViewVisible in step with this control's visibility. Loaded supplies the
 * first value and IsVisibleChanged supplies later ones. When the DataContext is any other type,
 * both handlers do nothing.
 */
namespace RalsaLio.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using RalsaLio.ViewModels;

    /// <summary>
    /// Interaction logic for TubesView.xaml
    /// </summary>
    public partial class TubesView : UserControl
    {
        public TubesView()
        {
            this.InitializeComponent();

            this.IsVisibleChanged += this.TubesView_IsVisibleChanged;
            this.Loaded += this.TubesView_Loaded;
        }

        private void TubesView_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext may not be set yet at construction, so the first value is pushed on
            // Loaded.
            if (this.DataContext is TubesViewModel tubesViewModel)
            {
                tubesViewModel.IsViewVisible = this.IsVisible;
            }
        }

        private void TubesView_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is TubesViewModel tubesViewModel)
            {
                tubesViewModel.IsViewVisible = this.IsVisible;
            }
        }
    }
}
