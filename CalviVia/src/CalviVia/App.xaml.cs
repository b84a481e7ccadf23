/*
 * Saves the process command-line arguments in a static field at startup so other code can read
 * them later.
 */
using System.Windows;

namespace CalviVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string[] mArgs;

        protected override void OnStartup(StartupEventArgs e)
        {
            mArgs = e.Args;
            base.OnStartup(e);
        }
    }
}
