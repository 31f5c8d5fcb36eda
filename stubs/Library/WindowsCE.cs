// Stand-in for Microsoft.WindowsCE.Forms, the phone-only part of the Compact Framework: the
// soft keyboard panel and the hardware button hook. The desktop keyboard is always there, so
// both only keep the values the program sets.
namespace Microsoft.WindowsCE.Forms
{
	public enum HardwareKeys { None }

	public class InputPanel
	{
		public bool Enabled { get; set; }
	}

	public class HardwareButton
	{
		public HardwareKeys HardwareKey { get; set; }
	}
}
