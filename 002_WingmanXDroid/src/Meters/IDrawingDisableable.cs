/*
 * Declares one settable boolean, DisablePage, that implementers must expose.
 */
namespace WingmanX.Droid.Meters
{
	public interface IDrawingDisableable
	{
		bool DisablePage { get; set; }
	}
}
