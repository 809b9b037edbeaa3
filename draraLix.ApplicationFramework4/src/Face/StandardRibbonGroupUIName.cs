/*
 * Predefined UI names for the edit and clipboard ribbon groups. Each pairs a fixed key with a
 * localized title that is read once, when the class is initialized.
 */
using AppResources = draraLix.ApplicationFramework4.Resources.Messages;

namespace draraLix.ApplicationFramework4.Face
{
	public static class StandardRibbonGroupUIName
	{
		public static readonly UIName Edit = new UIName("Ribbon.TabGroup.Edit", AppResources.Ribbon_StandardGroup_Edit);
		public static readonly UIName Clipboard = new UIName("Ribbon.TabGroup.Clipboard", AppResources.Ribbon_StandardGroup_Clipboard);
	}
}
