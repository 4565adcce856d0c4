using System;
using System.Linq;

namespace EvbeZa
{
	/// <summary>
	/// Repräsentiert ein Bounds-System von Upper- und LowerOpacityBound mit absoluten Integer-Werten
	/// </summary>
	public class OpacityDecreaseVelocity
	{
		// default value = was schon ist/war
		public const double DEFAULTDECREASEVALUE = 1;

		public int UpperOpacityBound { get; set; }
		public int LowerOpacityBound { get; set; }
		public long AnimationDuration{ get; set; }

		/// <summary>
		/// Leerer Ctor zur Eigenschaftenzuweisung
		/// </summary>
		public OpacityDecreaseVelocity()
		{

		}
		/// <summary>
		/// Erstellt einen DecreaseVelocity-Objekt
		/// </summary>
		/// <param name="animationDuration">Dauer/ Framerate der Animation in ms</param>
		/// <param name="upperBound">Integer der Ober-/Startposition</param>
		/// <param name="lowerBound">Integer der Unterposition</param>
		public OpacityDecreaseVelocity(long animationDuration, int upperBound = 100, int lowerBound = 0)
		{

			// The bounds are sorted here, so lowerBound may be passed larger than upperBound;
			// (100, 20) and (20, 100) give the same object.
			int lowerLimit = Math.Min(upperBound, lowerBound);
			int topLimit = Math.Max(upperBound, lowerBound);

			LowerOpacityBound = lowerLimit;
			UpperOpacityBound = topLimit;
			AnimationDuration = animationDuration;
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}


		/// <summary>
		/// Zieht die UpperBound "runter" bis an die LowerBound.
		/// </summary>
		internal double GetBoundRange()
		{
			int lowerLimit = Math.Min(UpperOpacityBound, LowerOpacityBound);
			int topLimit = Math.Max(UpperOpacityBound, LowerOpacityBound);
			// The bounds are set by properties, so they may not be sorted; the range is always
			// non-negative, and bounds 80 and 30 give 50.
			return topLimit - lowerLimit;
		}
	}
}
