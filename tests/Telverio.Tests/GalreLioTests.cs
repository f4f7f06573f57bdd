/*
 * Checks the player display config in-process. The static info-label default applies to a new
 * instance, and set labels read back. ToJSONString writes the set labels and leaves out the one
 * that is null.
 */
using Com.Galrelio.Android.Videolibrary;
using Xunit;

namespace Telverio.Tests
{
	public class GalreLioTests
	{
		[Fact]
		public void PlayerLabelsAreStoredAndGiveTheirJson()
		{
			SASPlayerDisplayConfig.InfoButtonLabelDefaultValue = "En savoir plus";
			using (var config = new SASPlayerDisplayConfig())
			{
				config.SkipButtonLabel = "Passer";
				config.PostrollMessageLabel = null;

				Assert.Equal("En savoir plus", config.InfoButtonLabel);
				Assert.Equal("Passer", config.SkipButtonLabel);
				Assert.Null(config.PostrollMessageLabel);
				string json = config.ToJSONString();
				Assert.Contains("\"skipButtonLabel\":\"Passer\"", json);
				Assert.Contains("\"infoButtonLabel\":\"En savoir plus\"", json);
				Assert.DoesNotContain("postrollMessageLabel", json);
			}
		}
	}
}
