// Example: the labels of the video player's SASPlayerDisplayConfig (GalreLio binding), through the JNI
// stand-in of stubs/Mono.Android. Class defaults (static) and one configuration's labels are set, read
// back and printed, with the configuration's JSON.
using System;
using Com.Galrelio.Android.Videolibrary;

namespace GalreLioExample
{
	class Program
	{
		static void Main (string[] args)
		{
			Console.WriteLine ("Labels JSON property: " + SASPlayerDisplayConfig.JsonLabelsPropertyName);
			Console.WriteLine ("Skip button default: " + SASPlayerDisplayConfig.SkipButtonLabelDefaultValue);

			// The defaults are static: they apply to every configuration made after they are set.
			SASPlayerDisplayConfig.SkipButtonLabelDefaultValue = "Passer";
			SASPlayerDisplayConfig.InfoButtonLabelDefaultValue = "En savoir plus";
			Console.WriteLine ("Skip button default now: " + SASPlayerDisplayConfig.SkipButtonLabelDefaultValue);
			Console.WriteLine ("Info button default now: " + SASPlayerDisplayConfig.InfoButtonLabelDefaultValue);

			using (var config = new SASPlayerDisplayConfig ()) {
				Print ("New configuration", config);

				config.PrerollMessageLabel = "Votre vidéo démarre après cette publicité";
				config.SkipMessageLabel = "Vous pourrez passer cette publicité dans";
				config.PostrollMessageLabel = null;
				Print ("After setting its labels", config);

				Console.WriteLine ("ToJSONString: " + config.ToJSONString ());
			}
		}

		static void Print (string title, SASPlayerDisplayConfig config)
		{
			Console.WriteLine (title + ":");
			Console.WriteLine ("  InfoButtonLabel      = " + Show (config.InfoButtonLabel));
			Console.WriteLine ("  SkipButtonLabel      = " + Show (config.SkipButtonLabel));
			Console.WriteLine ("  SkipMessageLabel     = " + Show (config.SkipMessageLabel));
			Console.WriteLine ("  PrerollMessageLabel  = " + Show (config.PrerollMessageLabel));
			Console.WriteLine ("  MidrollMessageLabel  = " + Show (config.MidrollMessageLabel));
			Console.WriteLine ("  PostrollMessageLabel = " + Show (config.PostrollMessageLabel));
		}

		static string Show (string label)
		{
			return label == null ? "(null)" : "\"" + label + "\"";
		}
	}
}
