using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for NotificationMessageDialog.xaml
/// </summary>
public partial class NotificationMessageDialog : Window
{
    public NotificationMessageDialog()
    {
        InitializeComponent();
    }
}
