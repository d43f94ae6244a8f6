/*
 * Tells whether the scanner should open on its threats page.
 */
namespace PelvaZo.Navigation
{
    public interface IScannerNavigator
    {
        bool ShowThreatsPage { get; }
    }
}
