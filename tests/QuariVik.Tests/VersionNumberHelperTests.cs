/*
 * Tests VersionNumberHelper. A dotted version of three or four parts becomes a uint with one byte
 * per part, and a trailing 'b' marks a beta. Versions are compared by number, and beta versions
 * get a display form.
 */
using System;
using QuariVik.Utils.Version;
using Xunit;

namespace QuariVik.Tests
{
	public class VersionNumberHelperTests
	{
		[Fact]
		public void VersionStringsAreParsedComparedAndShown()
		{
			Assert.Equal(0x01020304u, VersionNumberHelper.ParseVersionString("1.2.3.4", out bool beta));
			Assert.False(beta);
			Assert.True(VersionNumberHelper.TryParseVersionString("3.5.5b", out uint value, out beta));
			Assert.True(beta);
			// Three parts fill the top three bytes and leave the last at 0; the 'b' does not
			// change the value.
			Assert.Equal(0x03050500u, value);

			// Parts compare as numbers, so 10 > 9 and 1.10.0 is newer than 1.9.9.
			Assert.True(VersionNumberHelper.CompareVersionNumbers("1.10.0", "1.9.9", out int result));
			Assert.Equal(1, result);
			Assert.True(VersionNumberHelper.CompareVersionNumbers("1.2.3", "1.2.3b", out result));
			// The beta mark is ignored when comparing.
			Assert.Equal(0, result);

			Assert.True(VersionNumberHelper.VersionStringToDisplayVersionString("1.2.10b", out string shown));
			Assert.Equal("1.2.10_beta", shown);
			VersionNumberHelper.VersionStringToDisplayVersionString("1.0.0b", out shown);
			// A beta whose last part is 0 is shown without that part; 2.0.0, which is not a beta,
			// keeps all three.
			Assert.Equal("1.0_beta", shown);
			VersionNumberHelper.VersionStringToDisplayVersionString("1.3.4b", out shown);
			Assert.Equal("1.3.4_beta", shown);
			VersionNumberHelper.VersionStringToDisplayVersionString("2.0.0", out shown);
			Assert.Equal("2.0.0", shown);
		}

		/// <summary>
		/// Rejected inputs: empty, leading, trailing or doubled dots, a 'b' that is not at the end
		/// of the last part, a non-digit, fewer than three or more than four parts, a part above
		/// 255 (one byte), and a 'b' with no digits before it.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData(".1.2")]
		[InlineData("1.2.")]
		[InlineData("1..2")]
		[InlineData("1.b.2")]
		[InlineData("1.2.x")]
		[InlineData("1.2")]
		[InlineData("1.2.3.4.5")]
		[InlineData("1.256.0")]
		[InlineData("1.2.b")]
		public void MalformedVersionStringsAreRejected(string version)
		{
			Assert.False(VersionNumberHelper.TryParseVersionString(version, out uint value, out bool beta, out string reason));
			// On failure the value is 0 and a reason is always given.
			Assert.Equal(0u, value);
			Assert.False(string.IsNullOrEmpty(reason));
			Assert.Throws<FormatException>(() => VersionNumberHelper.ParseVersionString(version, out beta));
			Assert.False(VersionNumberHelper.CompareVersionNumbers(version, "1.0.0", out int result));
			Assert.False(VersionNumberHelper.VersionStringToDisplayVersionString(version, out string shown));
		}

		[Fact]
		public void NullVersionStringThrowsArgumentNull()
		{
			// Null is reported as ArgumentNullException, not as FormatException.
			Assert.Throws<ArgumentNullException>(() => VersionNumberHelper.ParseVersionString(null, out bool beta));
		}
	}
}
