/*
 * Checks that the masked text provider shows the placeholder string in every position nothing has
 * been typed into, checks characters against the digit mask, and reports when every editable
 * position is filled.
 */
using System.ComponentModel;
using Xunit;

namespace QuariVik.Tests
{
    public class ZZMaskedTextProviderTests
    {
        [Fact]
        public void Typing_ShowsPlaceholdersUntilTheMaskIsFull()
        {
            var p = new QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider("00.00.0000", "DD.MM.YYYY");
            Assert.Equal("DD.MM.YYYY", p.ToDisplayString());
            // Editable positions come as inclusive start/end pairs that skip the dots at 2 and 5,
            // so the year spans 6 to 9.
            Assert.Equal(new[] { new[] { 0, 1 }, new[] { 3, 4 }, new[] { 6, 9 } }, p.EditablePartsList);

            MaskedTextResultHint hint;
            Assert.False(p.VerifyChar('x', 0, out hint));
            Assert.True(p.VerifyChar('5', 1, out hint));
            p.SetChar('5', 1);
            p.SetString("10", 3);
            Assert.Equal("D5.10.YYYY", p.ToDisplayString());
            Assert.False(p.IsAssignedPosition(0));
            Assert.True(p.IsAssignedPosition(1));

            p.SetString("0", 0);
            p.SetString("2010", 6);
            Assert.True(p.MaskFull);
            // Clearing the month puts its placeholders back, so the mask stops being full.
            p.ResetString(3, 5);
            Assert.Equal("05.MM.2010", p.ToDisplayString());
            Assert.False(p.MaskFull);
        }

        [Fact]
        public void DisplayText_RefillsOnlyTheTypedPlaces()
        {
            var p = new QuariVik.ZZMaskedTextProvider.ZZMaskedTextProvider("00.00.0000", "DD.MM.YYYY");
            // Placeholder characters count as unfilled places, while a letter in a digit place
            // fails.
            Assert.True(p.VerifyString("05.1M.YYYY"));
            Assert.False(p.VerifyString("05.1x.YYYY"));

            Assert.True(p.Add("05.1M.YYYY"));
            // Only "0", "5" and "1" count as typed, since the placeholders assign nothing.
            Assert.Equal(3, p.AssignedEditPositionCount);
            Assert.Equal("05.1M.YYYY", p.ToDisplayString());
            Assert.False(p.MaskFull);
        }
    }
}
