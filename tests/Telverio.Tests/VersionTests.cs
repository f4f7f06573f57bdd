using telverio;
using Xunit;

namespace Telverio.Tests
{
	public class VersionTests
	{
		[Fact]
		public void VersionsCompareByReleaseThenSubrelease()
		{
			Assert.True(new VersionManager.Version("1.10").CompareTo(new VersionManager.Version("1.9")) > 0);
			Assert.True(new VersionManager.Version("1.9").CompareTo(new VersionManager.Version("2.0")) < 0);
			Assert.Equal(0, new VersionManager.Version("3.4").CompareTo(new VersionManager.Version("3.4.7")));
			Assert.Equal(1, new VersionManager.Version("1.0").CompareTo(null));
			Assert.Equal("1.10", new VersionManager.Version("1.10").ToString());
		}

		[Theory]
		[InlineData("7", "Invalid string")]
		[InlineData("a.1", "Invalid string : number is expected as release.")]
		[InlineData("1.b", "Invalid string : number is expected as release.")]
		public void MalformedVersionsReportAnError(string text, string error)
		{
			Assert.Equal(error, new VersionManager.Version(text).error);
		}
	}
}
