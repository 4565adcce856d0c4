using System.Windows;

namespace ZZDelegates
{
    /// <summary>
    /// Handler of a routed event that carries its own RoutedEventArgs type.
    /// </summary>
    public delegate void RoutedEventT<T>(object sender, T e) where T : RoutedEventArgs;
}
