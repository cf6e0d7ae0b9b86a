// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's ThreeDimensional view).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]
