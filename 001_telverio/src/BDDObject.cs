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
		/// The distance in metres from the current position, which every location fix sets (the
		/// sort key "distance").
		/// </summary>
		[Ignore]
		public double distance {
			get {
				float[] results = new float[1];
				Android.Locations.Location.DistanceBetween(MainActivity.mainActivity.latitude(), MainActivity.mainActivity.longitude(), latitude, longitude, results);
				return results[0];
			}
		}
	}
}
