/*
 * Picks reading the selected item (0) or the item at an index (1).
 */
namespace WingmanX.Models.CLink.Packets
{
    public enum CLSettingsListGetAction
    {
        SelectedItem,
        ItemAtIndex
    }
}
