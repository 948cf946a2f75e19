// Stand-in for the handheld's display backlight, a device that cannot be had here: it only
// records the state that the program asks for.
namespace Dbasic.EnhancedControls {
	public static class Backlight {
		public static bool On;
	}
}
