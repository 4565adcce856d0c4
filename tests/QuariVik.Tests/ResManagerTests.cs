/*
 * Tests ResManager.getIconStreamFromResources: every listed icon name yields a stream whose XML
 * root is a Viewbox, and an unknown name yields null instead of throwing.
 */
using System.IO;
using System.Xml.Linq;
using QuariVik.Utils;
using Xunit;

namespace QuariVik.Tests
{
	public class ResManagerTests
	{
		/// <summary>
		/// Every icon the library loads by name is embedded as a XAML element.
		/// </summary>
		[Theory]
		[InlineData("Accept.Icon")]
		[InlineData("Cancel.Icon")]
		[InlineData("Save.Icon")]
		[InlineData("TitleControl.Mouse.Icon")]
		[InlineData("TitleControl.Help.Icon")]
		[InlineData("WindowCloseIcon")]
		[InlineData("ArrowNext.Icon")]
		[InlineData("Retry.Icon")]
		[InlineData("ViewState.Small.Icon")]
		[InlineData("ViewState.Big.Icon")]
		public void IconIsEmbedded(string name)
		{
			// The using block disposes the resource stream after parsing.
			using (Stream stream = ResManager.getIconStreamFromResources(name))
			{
				Assert.NotNull(stream);
				// LocalName ignores the XAML namespace on the root element.
				Assert.Equal("Viewbox", XDocument.Load(stream).Root.Name.LocalName);
			}
		}

		[Fact]
		public void UnknownIconGivesNoStream()
		{
			Assert.Null(ResManager.getIconStreamFromResources("NoSuch.Icon"));
		}
	}
}
