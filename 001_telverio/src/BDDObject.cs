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
	}
}
