using System.Windows;

namespace PelvaZo
{
    public partial class App : Application
    {
    }
}
