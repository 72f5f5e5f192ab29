/*
 * Platform hooks that switch app navigation on or off and show the transport page.
 */
namespace WingmanX.Models
{
    public interface INativeApp
    {
        void EnableAppNavigation(bool enable);
        void ShowTransportPage();
    }
}
