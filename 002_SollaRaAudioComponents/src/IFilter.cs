using System.Windows;

namespace SollaRa.Audio.Components
{
    /// <summary>
    /// Raised through FilterVisibilityChanged, passing the filter itself, with no event args.
    /// </summary>
    public delegate void SingleFilterChangedEventHandler(ViewModels.FilterViewModel filter);
}
