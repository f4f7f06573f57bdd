using SQLite;

namespace telverio
{
	/// <summary>
	/// Base of the content objects (Pack, POI, Sponsor, Balade) that adapters hand out as items.
	/// </summary>
	public class BDDObject : Java.Lang.Object
	{
		[Ignore]
		public virtual double latitude { get; set; }

		[Ignore]
		public virtual double longitude { get; set; }

		/// <summary>
		/// The distance in metres from the last location fix (the sort key "distance"); 0 before
		/// the first fix.
		/// </summary>
		[Ignore]
		public double distance2 {
			get {
				if (MainActivity.LastLocation == null)
					return 0;
				float[] results = new float[1];
				Android.Locations.Location.DistanceBetween(MainActivity.LastLocation.Latitude, MainActivity.LastLocation.Longitude, latitude, longitude, results);
				return results[0];
			}
		}
	}
}
