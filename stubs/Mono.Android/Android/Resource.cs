// Stand-in for Android's own resource ids (android.R).
namespace Android
{
	public class Resource
	{
		public class Id
		{
			public const int Content = 16908290;
			public const int TabHost = 16908306;
			public const int Tabs = 16908307;
			public const int TabContent = 16908305;
		}

		public class Attribute
		{
			public const int AlertDialogIcon = 16843605;
			public const int StateSelected = 16842913;
		}
	}
}
