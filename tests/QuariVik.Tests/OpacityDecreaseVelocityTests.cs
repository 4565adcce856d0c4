/*
 * Tests that OpacityDecreaseVelocity exposes the larger opacity bound as upper and the smaller as
 * lower.
 */
using EvbeZa;
using Xunit;

namespace QuariVik.Tests
{
	public class OpacityDecreaseVelocityTests
	{
		[Fact]
		public void BoundsAreSortedWhateverTheirOrder()
		{
			var given = new OpacityDecreaseVelocity(300, 20, 100);

			Assert.Equal(100, given.UpperOpacityBound);
			Assert.Equal(20, given.LowerOpacityBound);
		}
	}
}
