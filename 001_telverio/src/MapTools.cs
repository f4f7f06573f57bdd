/*
 * Opens the POI or walk whose map marker's info window was clicked. The two public tables map a
 * marker id to its item. Whoever adds the markers must fill those tables, since nothing here does.
 * A listener set through SetItemSelectedListener takes the selection; without one, UIManager does.
 * A marker found in neither table does nothing.
 */
using System.Collections.Generic;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace telverio
{
	public static class MapTools
	{
		public enum OPENING_MAP_MODE { Map2D, Map3D }

		/// <summary>
		/// Opens the POI or the walk of a marker whose info window is clicked, through the listener
		/// given, else through UIManager.
		/// </summary>
		public class MarkerClickListener : Java.Lang.Object, GoogleMap.IOnInfoWindowClickListener
		{
			public Dictionary<string, POI> markers = new Dictionary<string, POI>();
			public Dictionary<string, Balade> markersBalade = new Dictionary<string, Balade>();
			private OnItemSelectedListener listener;

			public void SetItemSelectedListener(OnItemSelectedListener listener)
			{
				this.listener = listener;
			}

			public void OnInfoWindowClick(Marker marker)
			{
				POI poi;
				Balade balade;
				// The POI table is checked first, so an id present in both tables opens the POI,
				// and a null POI entry falls through to the walk table.
				if (markers.TryGetValue(marker.Id, out poi) && poi != null)
				{
					if (listener != null)
						listener.OnPOISelected(poi);
					else
						UIManager.Instance.OnPOISelected(poi);
				}
				else if (markersBalade.TryGetValue(marker.Id, out balade) && balade != null)
				{
					if (listener != null)
						listener.OnBaladeSelected(balade);
					else
						UIManager.Instance.OnBaladeSelected(balade);
				}
			}
		}
	}
}
