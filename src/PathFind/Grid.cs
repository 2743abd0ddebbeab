using System.Collections.Generic;
namespace PathFind {
	/// <summary>
	/// The nodes of a width by height map, indexed [x, y], for Pathfinding.
	/// </summary>
	public class Grid {
		public Node[,] nodes;
		int gridSizeX, gridSizeY;

		/// <summary>
		/// Walkable tiles become walkable nodes with penalty 1; the array is read as [x, y].
		/// </summary>
		public Grid(int width, int height, bool[,] walkable_tiles) {
			gridSizeX = width;
			gridSizeY = height;
			nodes = new Node[width, height];

			for (int x = 0; x < width; x++) {
				for (int y = 0; y < height; y++) {
					nodes[x, y] = new Node(walkable_tiles[x, y], x, y);
				}
			}
		}

		/// <summary>
		/// The nodes left, right, above and below, those inside the grid only.
		/// </summary>
		public List<Node> GetNeighboursNoDiagonals(Node node) {
			List<Node> neighbours = new List<Node>();

			AddNode(node.gridX - 1, node.gridY, neighbours);
			AddNode(node.gridX + 1, node.gridY, neighbours);
			AddNode(node.gridX, node.gridY + 1, neighbours);
			AddNode(node.gridX, node.gridY - 1, neighbours);

			return neighbours;
		}

		void AddNode(int x, int y, List<Node> neighbours) {
			if (x >= 0 && x < gridSizeX && y >= 0 && y < gridSizeY)
				neighbours.Add(nodes[x, y]);
		}
	}
}
