namespace PathFind {
	/// <summary>
	/// One cell of a Grid as the A* search sees it; gCost, hCost and parent are left over from the
	/// last search that reached it.
	/// </summary>
	public class Node {
		public bool walkable;
		public int gridX;
		public int gridY;
		/// <summary>
		/// Multiplies the cost of stepping onto this node; 1 is a plain step.
		/// </summary>
		public float penalty;

		public int gCost;
		public int hCost;
		public Node parent;

		public Node(bool _walkable, int _gridX, int _gridY) {
			walkable = _walkable;
			penalty = 1.0f;
			gridX = _gridX;
			gridY = _gridY;
		}

		public int fCost {
			get {
				return gCost + hCost;
			}
		}
	}
}
