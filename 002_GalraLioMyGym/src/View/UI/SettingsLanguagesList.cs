/*
 * Language list in the settings, with all of its behaviour inherited from the generic sub-list.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
	public class SettingsLanguagesList : UIViewSubList<SettingsLanguagesListItem>
	{
	}
}
