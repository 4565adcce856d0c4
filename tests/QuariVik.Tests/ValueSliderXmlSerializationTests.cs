/*
 * Tests ValueSliderXmlSerialization. It keeps each slider's recent values newest first, up to a
 * given count. A value already in the list moves to the front, and a string that is not a number
 * is ignored. The values are saved to and reloaded from an XML file under the app-data folder.
 */
using System.IO;
using LormeTec;
using Xunit;

namespace QuariVik.Tests
{
	public class ValueSliderXmlSerializationTests
	{
		[Fact]
		public void LastSliderValuesAreKeptCappedAndReadBackThroughTheFile()
		{
			Assert.StartsWith(TestEnvironment.AppData, ValueSliderXmlSerialization.FullFilePath);
			ValueSliderXmlSerialization.ClearValuesForSlider("width");

			// Trace: [1], then [2.5, 1], [3, 2.5, 1], then 1 moves to the front as [1, 3, 2.5],
			// then 4 with a cap of 3 gives [4, 1, 3] and 2.5 drops out.
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, 1.0);
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, "2.5");
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, 3.0);
			// A value already kept moves to the front instead of standing twice.
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, 1.0);
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, 4.0);
			ValueSliderXmlSerialization.AddValueForSlider("width", 3, "not a number");

			// Ten values are requested but only three are kept; asking for 2 returns the two
			// newest.
			Assert.True(ValueSliderXmlSerialization.GetValuesForSlider("width", 10, out double[] values));
			Assert.Equal(new[] { 4.0, 1.0, 3.0 }, values);
			Assert.True(ValueSliderXmlSerialization.GetValuesForSlider("width", 2, out values));
			Assert.Equal(new[] { 4.0, 1.0 }, values);
			// A slider with no values gives false.
			Assert.False(ValueSliderXmlSerialization.GetValuesForSlider("height", 3, out values));

			Assert.True(ValueSliderXmlSerialization.SaveValuesToXml());
			// Clearing removes the values only from memory; loading then restores them from the
			// saved file.
			ValueSliderXmlSerialization.ClearValuesForSlider("width");
			Assert.False(ValueSliderXmlSerialization.GetValuesForSlider("width", 3, out values));

			ValueSliderXmlSerialization.LoadValuesFromXml();
			Assert.True(ValueSliderXmlSerialization.GetValuesForSlider("width", 3, out values));
			Assert.Equal(new[] { 4.0, 1.0, 3.0 }, values);
			Assert.Contains("<valCol key=\"width\">", File.ReadAllText(ValueSliderXmlSerialization.FullFilePath));
		}

		[Fact]
		public void AlmostEqualValuesCountAsTheSameValue()
		{
			var values = new ValueSliderXmlSerialization.ValueCollection();
			values.AddValue(3);
			values.AddValue(0.1 + 0.2);
			values.AddValue(0.3);
			values.AddValue(0.30001);
			// 0.3 counts as equal to 0.1 + 0.2 and replaces it at the front, while 0.30001 is far
			// enough apart to stay separate.
			Assert.Equal(new[] { 0.30001, 0.3, 3 }, values.GetValues(5));
		}
	}
}
