/*
 * Defines the updater's WPF application class, whose constructor is empty.
 */
using System.Windows;

namespace Norremex.GA58.Updater
{
    public class App : Application
    {
        public App()
        {
        }
    }
}
