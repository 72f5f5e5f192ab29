namespace WingmanX.Models.CLink.Packets
{
    /// <summary>
    /// These are used by SetDynSettingsList, with values from 0 in declaration order.
    /// </summary>
    public enum CLSettingsListSetAction
    {
        SelectAddItem,  // for Record Folder Paths, the folder that is created is also selected
        EditAddItem,
        SelectItemAtIndex,
        DeleteItemAtIndex,
    }
}
