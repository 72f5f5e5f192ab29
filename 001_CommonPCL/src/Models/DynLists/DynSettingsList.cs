/*
 * Keeps, for each sound-report settings list id, the item the recorder has selected, and asks the
 * recorder for those selections through ICLinkCommands. The constructor creates one entry for each
 * id from SoundReportInfoProject up to NumberSettingsListID. UpdateList sends one request for each
 * stored entry. Entries are mutable objects, so a caller holding one from GetDynStringListbyID
 * sees any values written into it later. The two EventArgs types carry a reported selection, or a
 * requested change with its action, index and text.
 */
using System;
using System.Collections.Generic;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Models.DynLists
{
    /// <summary>
    /// The item selected on the recorder in one of its settings lists.
    /// </summary>
    public class DynStringList
    {
        public int selectedIndexOnDevice { get; set; }
        public string selectedStringOnDevice { get; set; } = string.Empty;
    }

    /// <summary>
    /// The recorder's settings lists that the sound report fields show (SoundReportInfoProject .. SoundReportInfoToneLevel).
    /// </summary>
    public class DynSettingsList
    {
        private readonly ICLinkCommands packetSender;
        private readonly Dictionary<CLSettingsListID, DynStringList> lists = new Dictionary<CLSettingsListID, DynStringList>();

        public DynSettingsList(ICLinkCommands packetSender)
        {
            this.packetSender = packetSender;
            // NumberSettingsListID only bounds the loop and gets no entry of its own; ids outside
            // this range are never stored.
            for (var id = CLSettingsListID.SoundReportInfoProject; id < CLSettingsListID.NumberSettingsListID; id++)
                lists[id] = new DynStringList();
        }

        public DynStringList GetDynStringListbyID(CLSettingsListID listID)
        {
            // An id that is not stored yields a new, unstored entry (index 0, empty string).
            // Values written to that entry are lost, and each later call returns a different
            // object.
            if (!lists.TryGetValue(listID, out DynStringList list))
            {
                list = new DynStringList();
            }
            return list;
        }

        // asks the recorder for the selected item of every list
        public void UpdateList()
        {
            // Sends one request per stored list; this method reads no reply itself.
            foreach (var id in lists.Keys)
                packetSender.GetDynSettingsList(id, CLSettingsListGetAction.SelectedItem);
        }
    }

    public class DynSettingsListChangedArgs : EventArgs
    {
        public DynSettingsListChangedArgs(CLSettingsListID listID, int selectedIndex, string selectedString)
        {
            this.listID = listID;
            this.selectedIndex = selectedIndex;
            this.selectedString = selectedString;
        }

        public CLSettingsListID listID { get; }
        public int selectedIndex { get; }
        public string selectedString { get; }
    }

    public class SetDynSettingsListArgs : EventArgs
    {
        public SetDynSettingsListArgs(CLSettingsListID listID, CLSettingsListSetAction action, byte index, string itemString)
        {
            ListID = listID;
            Action = action;
            Index = index;
            ItemString = itemString;
        }

        public CLSettingsListID ListID { get; }
        public CLSettingsListSetAction Action { get; }
        public byte Index { get; }
        public string ItemString { get; }
    }
}
