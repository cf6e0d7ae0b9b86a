using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for About.xaml
/// </summary>
public partial class About : Window
{
    public About()
    {
        InitializeComponent();
    }
}
