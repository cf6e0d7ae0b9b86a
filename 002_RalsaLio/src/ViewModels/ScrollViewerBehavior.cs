/*
 * Defines an attached AutoScrollToTop property that acts as a one-shot trigger to scroll a
 * ScrollViewer to its top.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalsaLio.ViewModels
{
    public class ScrollViewerBehavior
    {

        public static readonly DependencyProperty AutoScrollToTopProperty =
         DependencyProperty.RegisterAttached("AutoScrollToTop",
         typeof(bool),
         typeof(ScrollViewerBehavior), new PropertyMetadata(false, (o, e) =>
         {
             var sv = o as ScrollViewer;
             // On any element other than a ScrollViewer, the property is ignored.
             if (sv is null)
                 return;
             if ((bool)e.NewValue)
             {
                 sv.ScrollToTop();
                 // Resetting to false lets the next assignment of true register as a change and
                 // scroll again. The callback raised by this reset receives false and does
                 // nothing.
                 SetAutoScrollToTop(o, false);
             }
         }));

        public static bool GetAutoScrollToTop(DependencyObject obj) => (bool)obj.GetValue(AutoScrollToTopProperty);
        public static void SetAutoScrollToTop(DependencyObject obj, bool value) => obj.SetValue(AutoScrollToTopProperty, value);

    }
}
