/*
 * Key under which navigation parameters carry a preferred page.
 */
namespace PelvaZo.Navigation
{
    public static class PageNavigationParamKeys
    {
        public const string PreferredPage = "preferredPage";
    }
}
