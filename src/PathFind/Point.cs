using UnityEngine;
namespace PathFind {
	public class Point {	
		public int x;
		public int y;

		public Point() {
			x = 0;
			y = 0;
		}

		public Point(int iX, int iY) {
			x = iX;
			y = iY;
		}
		
		public Point(Point b) {
			x = b.x;
			y = b.y;
		}

		/// <summary>
		/// The hash uses only x and y, so equal points always hash alike. (1,2) and (2,1) also
		/// share hash 3.
		/// </summary>
		public override int GetHashCode() {
			return x ^ y;
		}

		public override bool Equals(object obj) {
			Point p = (Point)obj;
			if (ReferenceEquals(null, p)) return false;

			return (x == p.x) && (y == p.y);
		}

		public bool Equals(Point p) {
			if (ReferenceEquals(null, p)) return false;

			return (x == p.x) && (y == p.y);
		}

		/// <summary>
		/// Compares by value, so two separate Point instances with the same coordinates are ==.
		/// </summary>
		public static bool operator ==(Point a, Point b) {
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(a, b)) {
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null)) {
				return false;
			}

			// Return true if the fields match:
			return a.x == b.x && a.y == b.y;
		}
		public static bool operator !=(Point a, Point b) {
			return !(a == b);
		}



		/// <summary>
		/// Mutates in place and returns this so calls can be chained.
		/// </summary>
		public Point Set(int iX, int iY) {
			x = iX;
			y = iY;
			return this;
		}

		public override string ToString() {
			return string.Format("(" + x + ", " + y + ")");
		}
	}
}
