/*
 * Concrete list of agency buy items; binds UIViewList to SportsmenAgencyViewItemBuy and adds
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI {
	public class SportsmenAgencyViewListBuy : UIViewList<SportsmenAgencyViewItemBuy> {

	}
}
