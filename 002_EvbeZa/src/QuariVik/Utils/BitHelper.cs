/*
 * Counts set bits by clearing the lowest one per loop.
 */
namespace QuariVik.Utils
{
	public static class BitHelper
	{
		public static int CountBits(ulong num)
		{
			int count = 0;
			while(num != 0)
			{
				num &= num - 1;
				count++;
			}
			return count;
		}
	}
}
