using System.Windows;

namespace Bygdeinventering;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
