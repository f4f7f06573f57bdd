/*
 * Declares the callbacks passed between parts of the app: search, map and info buttons, update
 * notices, map readiness, item selection, and the sections of sectioned adapters.
 */
using System.Collections.Generic;
using Android.Views;

namespace telverio
{
	public interface ISearchListener
	{
		bool ShowSearch();
		bool ShowAdvancedSearch();
		string GetTitle();
	}

	public interface IClickMapListener
	{
		void OnMapClicked(bool on);
		void On2DMapClicked(bool on);
		void On3DMapClicked(bool on);
	}

	public interface IInfosListener
	{
		void OnInfosClicked();
	}

	public interface InfosListener
	{
		void InfoUpdate(string txt);
	}

	public interface BaseUpdateListener
	{
		void BaseUpdate();
	}

	public interface IOnCompleteMapListener
	{
		void OnMapReady();
	}

	/// <summary>
	/// A single item is opened as an object, and a list is given as its ids.
	/// </summary>
	public interface OnItemSelectedListener
	{
		void OnBaladeSelected(Balade b);
		void OnPOISelected(POI p);
		void OnPackSelected(Pack p);
		void OnSponsorSelected(Sponsor s);
		void OpenListOfBalades(List<int> balades);
		void OpenListOfPOIs(List<int> pois);
		void OpenListOfPacks(List<int> packs);
		void OpenListOfSponsors(List<int> sponsors);
	}

	/// <summary>
	/// One section of a sectioned adapter (BaladPOIArrayCustomAdapter, CarrouselArrayAdapter).
	/// </summary>
	public interface IItemBaseAdapter
	{
		/// <summary>
		/// Positions are relative to the section: CarrouselArrayAdapter subtracts the counts of
		/// earlier sections before calling IGetView or IGetItem.
		/// </summary>
		View IGetView(int position, View convertView, ViewGroup parent);
		int IGetCount();
		int IViewTypeCount();
		int IGetItemViewType(int position);
		Java.Lang.Object IGetItem(int position);
	}
}
