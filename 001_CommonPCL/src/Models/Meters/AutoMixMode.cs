/*
 * Auto mixer modes by position, with Off as 0 followed by two active modes.
 */
namespace WingmanX.Models.Meters
{
    public enum AutoMixerMode
    {
        Off,
        MixAssist,
        DuganAutoMix
    }
}
