/*
 * Per-user settings, deserialized from the HTTP response in UserAttributeLogic.
 */
using ModelsMobileCore;

namespace ModelsMobileCore
{
	public class JSONUserAttributes
	{
		public bool HideStdCats { get; set; }
		public int DefaultCategory { get; set; }
	    public bool UseAutoCaptioning { get; set; }
	}
}
