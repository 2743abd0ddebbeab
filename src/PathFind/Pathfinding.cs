/*
 * Finds a grid path with an A* search over four-way neighbours. Search state lives on the grid's
 * Node objects: gCost, hCost and parent are written during each search and read back by
 * RetracePath to build the route. FindPath turns that node list into Points, returning an empty
 * list when no route exists or when start and target are the same cell, since the retrace stops at
 * once and the start cell is never included.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PathFind {
	public class Pathfinding {
		public static List<Point> FindPath(Grid grid, Point startPos, Point targetPos) {
			List<Node> path = _ImpFindPath(grid, startPos, targetPos);
			List<Point> pathInPoints = new List<Point>();

			if (path != null) {
				foreach (Node n in path) {
					pathInPoints.Add(new Point(n.gridX, n.gridY));
				}
			}
			return pathInPoints;
		}

		static List<Node> _ImpFindPath(Grid grid, Point startPos, Point targetPos) {
			Node startNode = grid.nodes[startPos.x, startPos.y];
			Node targetNode = grid.nodes[targetPos.x, targetPos.y];

			List<Node> openSet = new List<Node>();
			HashSet<Node> closedSet = new HashSet<Node>();
			openSet.Add(startNode);

			while (openSet.Count > 0) {
				Node currentNode = openSet[0];
				// Linear scan for the lowest fCost, with hCost breaking ties.
				for (int i = 1; i < openSet.Count; i++) {
					if (openSet[i].fCost < currentNode.fCost || openSet[i].fCost == currentNode.fCost && openSet[i].hCost < currentNode.hCost)
						currentNode = openSet[i];
				}

				openSet.Remove(currentNode);
				closedSet.Add(currentNode);

				if (currentNode == targetNode)
					return RetracePath(grid, startNode, targetNode);

				foreach (Node neighbour in grid.GetNeighboursNoDiagonals(currentNode)) {
					if (!neighbour.walkable || closedSet.Contains(neighbour))
						continue;

					// Step cost is distance times ten times the neighbour's penalty, truncated: an
					// adjacent cell scores 10, so penalty 1 costs 100 and 1.5 costs 150.
					int newMovementCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour) * (int)(10 * neighbour.penalty);
					// The openSet test makes a node's first discovery in this search overwrite any
					// gCost it already held.
					if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
						neighbour.gCost = newMovementCostToNeighbour;
						neighbour.hCost = GetDistance(neighbour, targetNode);
						neighbour.parent = currentNode;
						if (!openSet.Contains(neighbour))
							openSet.Add(neighbour);
					}
				}
			}
			return null;
		}

		static List<Node> RetracePath(Grid grid, Node startNode, Node endNode) {
			List<Node> path = new List<Node>();
			Node currentNode = endNode;

			while (currentNode != startNode) {
				path.Add(currentNode);
				currentNode = currentNode.parent;
			}
			path.Reverse();

			return path;

		}

		static int GetDistance(Node nodeA, Node nodeB) {
			int dstX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
			int dstY = Mathf.Abs(nodeA.gridY - nodeB.gridY);

			if (dstX > dstY)
				return 14 * dstY + 10 * (dstX - dstY);
			return 14 * dstX + 10 * (dstY - dstX);
		}
	}
}
