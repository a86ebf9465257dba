// Stand-in for vvvv's Vector2D (VVVV.Utils.VMath), with only what the node calls.
using System;

namespace VVVV.Utils.VMath
{
	public struct Vector2D
	{
		public double x;
		public double y;
		
		public Vector2D(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
		
		public static Vector2D operator -(Vector2D a, Vector2D b)
		{
			return new Vector2D(a.x - b.x, a.y - b.y);
		}
		
		public double Length {get {return Math.Sqrt(x * x + y * y);}}
	}
}
