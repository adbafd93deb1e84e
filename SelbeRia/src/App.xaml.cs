using System.Windows;
using Caliburn.Micro;

namespace SelbeRia
{
    /// <summary>
    /// Starts the shell by hand: no Caliburn bootstrapper or view locator is served.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ShellViewModel shell = new ShellViewModel();
            ShellView view = new ShellView { DataContext = shell };

            ((IActivate)shell).ActivateAsync();
            // AttachView runs OnViewLoaded at once, which needs the window's handle for the USB link.
            view.Loaded += (sender, args) => ((IViewAware)shell).AttachView(view);
            view.Show();
        }
    }
}
