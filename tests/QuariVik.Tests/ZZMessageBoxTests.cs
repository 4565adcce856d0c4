/*
 * Checks that a custom button result keeps its button index, and that default message box settings
 * keep their subtitle arguments.
 */
using EvbeZa.MessageBox;
using Xunit;

namespace QuariVik.Tests
{
	public class ZZMessageBoxTests
	{
		[Fact]
		public void CustomButtonResultCarriesItsIndex()
		{
			var result = new ZZMessageBoxResult(SimpleResult.ZZCustomButton, 2);
			Assert.Equal(SimpleResult.ZZCustomButton, result.GetSimpleResult());
			Assert.Equal(2, result.GetZZCustomButtonResult());
		}

		[Fact]
		public void DefaultSettingsCarryTheSubtitleArguments()
		{
			Settings settings = Settings.CreateDefaultSettings("a", "b");
			Assert.Equal(new[] { "a", "b" }, settings.SubtitleArgs);
			Assert.Equal(0, settings.ButtonsPerRow);
			Assert.False(settings.ShowCloseButton);
			// Each call returns a new Settings object instead of a shared one.
			Assert.NotSame(settings, Settings.CreateDefaultSettings());
		}
	}
}
