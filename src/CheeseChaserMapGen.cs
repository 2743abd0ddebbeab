/*
 * Builds each level's grid. GenerateMap places start in the last row (y = height - 1), goal in row
 * 0, and random holes and stars. InitLevel then tests the layout with up to 36 Path calls that
 * vary star order, direction and column penalty, and regenerates the layout until one call
 * succeeds. Path rebuilds a PathFind Grid from tilemap and chains PartialPath legs from one end
 * through each star to the other end, and each leg blocks the cells it uses. Once a layout passes,
 * CreateLevelUI rebuilds the tile objects, fills generatedMap and scales the panel to the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Codes.Elnevan.IntVectors;
using PathFind;
using System;

public class CheeseChaserMapGen : MonoBehaviour
{

    /// <summary>
    /// Selects how Path fills node penalties. NONE leaves the Grid's own values, while LEFT and
    /// RIGHT make costs grow away from that side.
    /// </summary>
    private enum Prio
    {
        RIGHT,
        LEFT,
        NONE
    }

    public static CheeseChaserMapGen instance;
    /// <summary>
    /// true marks a walkable cell and false a hole, indexed [x, y] with size width by height.
    /// </summary>
    public bool[,] tilemap;
    /// <summary>
    /// Keyed by grid coordinate (x, y), one entry per cell, and filled by CreateLevelUI.
    /// </summary>
    public Dictionary<Vector2i, CheeseChaserTile> generatedMap;

    public Canvas groundCanvas;
    public RectTransform gameAreaRect;
    public Transform nonUIObjectsGrp;

    public RectTransform tileMapGroundPanelPrefab;
    public RectTransform rowPrefab;
    public RectTransform tileGroundPrefab;
    public RectTransform tileStarPrefab;
    public RectTransform tileStartPrefab;
    public RectTransform tileGoalPrefab;

    public RectTransform guiTop;
    /// <summary>
    /// Canvas units subtracted from the free width and height before the tile panel is scaled.
    /// </summary>
    public float margin;

    private RectTransform tileMapGroundPanel;

    private int width;
    private int height;
    private int holeCount;
    private int starsCount;

    /// <summary>
    /// Rebuilt from tilemap on each Path call. PartialPath marks cells unwalkable on it as legs are
    /// found, so its state belongs to a single Path call.
    /// </summary>
    private Grid gridTest;

    /// <summary>
    /// Sorted by GenerateMap, nearest to start first, and indexed by Path through starOrder.
    /// </summary>
    private List<Vector2i> starPositions;

    private Vector2i start;
    private Vector2i goal;

    /// <summary>
    /// Holds the last Path result as an ordered list of cells, and is emptied when Path fails.
    /// </summary>
    private List<Point> path;
    private List<RectTransform> generatedUIRects;

    private float uiScale;

    private void Start()
    {
        if (!instance)
            instance = this;

        generatedMap = new Dictionary<Vector2i, CheeseChaserTile>();
        starPositions = new List<Vector2i>();
        generatedUIRects = new List<RectTransform>();

        uiScale = groundCanvas.scaleFactor;

        // Scales non ui objects with difference between canvas size and pixel size to maintain fullscreen
        nonUIObjectsGrp.localScale = new Vector3(uiScale, uiScale, uiScale);

        // Sets the scale of the tiles to scale with resolution
        gameAreaRect.sizeDelta = new Vector2(gameAreaRect.sizeDelta.x, (Screen.height / uiScale) - guiTop.rect.height);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Returns only after a solvable layout is found, which can take several generations on crowded
    /// grids. CreateLevelUI runs only after that success.
    /// </summary>
    public void InitLevel(int w, int h, int ho, int s)
    {
        width = w;
        height = h;
        holeCount = ho;
        starsCount = s;

        bool endLoop = false;

        // Each pass makes a new random layout, and the chain stops at the first Path call
        // returning true, leaving path and gridTest from that call. The order is: six star orders
        // forward, then reversed, with no penalty, then forward LEFT, forward RIGHT, reversed LEFT
        // and reversed RIGHT. Orders that name a missing star index fail at once. With one star,
        // only {0,1,2} and {0,2,1} can pass, and both test the same route.
        while (endLoop == false)
        {
            GenerateMap(width, height, holeCount, starsCount);

            if (Path(starsCount, new int[] { 0, 1, 2 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, false, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 1, 2 }, true, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, true, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, true, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, true, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, true, Prio.NONE))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, true, Prio.NONE))
                endLoop = true;
            // Try to prioritize extra path close to left side if no solution is found
            else if (Path(starsCount, new int[] { 0, 1, 2 }, false, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, false, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, false, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, false, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, false, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, false, Prio.LEFT))
                endLoop = true;
            // Try to prioritize extra path close to right side if no solution is found
            else if (Path(starsCount, new int[] { 0, 1, 2 }, false, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, false, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, false, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, false, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, false, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, false, Prio.RIGHT))
                endLoop = true;
            // Try to prioritize extra path close to left side if no solution is found
            else if (Path(starsCount, new int[] { 0, 1, 2 }, true, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, true, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, true, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, true, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, true, Prio.LEFT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, true, Prio.LEFT))
                endLoop = true;
            // Try to prioritize extra path close to right side if no solution is found
            else if (Path(starsCount, new int[] { 0, 1, 2 }, true, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 0, 2, 1 }, true, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 0, 2 }, true, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 1, 2, 0 }, true, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 0, 1 }, true, Prio.RIGHT))
                endLoop = true;
            else if (Path(starsCount, new int[] { 2, 1, 0 }, true, Prio.RIGHT))
                endLoop = true;
        }

        CreateLevelUI();
    }

    private void CreateLevelUI()
    {
        // Clear the map
        generatedMap.Clear();

        // The rows, tiles and markers are all descendants of the old panel, so they go with it.
        // Destroy takes effect later in the frame.
        if (tileMapGroundPanel)
            Destroy(tileMapGroundPanel.gameObject);


        generatedUIRects.Clear();

        tileMapGroundPanel = Instantiate(tileMapGroundPanelPrefab, gameAreaRect.transform);
        // Every instantiated object gets unit scale and z = 0 (markers z = -1), so only the
        // panel's scale at the end sizes the grid.
        tileMapGroundPanel.transform.localScale = Vector3.one;
        tileMapGroundPanel.anchoredPosition = Vector3.zero;
        tileMapGroundPanel.transform.localPosition = new Vector3(tileMapGroundPanel.transform.localPosition.x, tileMapGroundPanel.transform.localPosition.y, 0);

        // Make ground tiles
        for (int j = 0; j < tilemap.GetLength(1); j++)
        {
            // One row object per y value, created from y = 0 upward with one tile per x inside it,
            // so each generatedMap key matches the tile's Init coordinates.
            RectTransform row = Instantiate(rowPrefab, tileMapGroundPanel);
            row.transform.localScale = Vector3.one;
            row.transform.localPosition = new Vector3(row.transform.localPosition.x, row.transform.localPosition.y, 0);

            generatedUIRects.Add(row);

            for (int i = 0; i < tilemap.GetLength(0); i++)
            {
                RectTransform generatedTileGround = Instantiate(tileGroundPrefab, row);
                generatedTileGround.transform.localScale = Vector3.one;
                generatedTileGround.transform.localPosition = new Vector3(generatedTileGround.transform.localPosition.x, generatedTileGround.transform.localPosition.y, 0);

                CheeseChaserTile tile = generatedTileGround.GetComponent<CheeseChaserTile>();
                tile.Init(i, j);

                generatedMap.Add(new Vector2i(i, j), tile);
            }
        }

        // Make stars
        for (int i = 0; i < starsCount; i++)
        {
            // Stars are parented to their tile. The loop relies on starPositions holding
            // starsCount entries, which GenerateMap provides whenever starsCount is at least 1.
            RectTransform starRect = Instantiate(tileStarPrefab, generatedMap[new Vector2i(starPositions[i].x, starPositions[i].y)].transform);
            starRect.transform.localScale = Vector3.one;
            starRect.anchoredPosition = Vector3.zero;
            starRect.transform.localPosition = new Vector3(starRect.transform.localPosition.x, starRect.transform.localPosition.y, -1f);

            generatedUIRects.Add(starRect);

            generatedMap[new Vector2i(starPositions[i].x, starPositions[i].y)].GetComponent<CheeseChaserTile>().SetHasStar(true);
        }

        // Make start
        RectTransform startTileRect = Instantiate(tileStartPrefab, generatedMap[new Vector2i(start.x, start.y)].transform);
        startTileRect.transform.localScale = Vector3.one;
        startTileRect.anchoredPosition = Vector3.zero;

        // Force raycast to solve Unity bug when ground canvas is another canvas
        startTileRect.transform.localPosition = new Vector3(startTileRect.transform.localPosition.x, startTileRect.transform.localPosition.y, -1f);


        generatedUIRects.Add(startTileRect);
        generatedMap[new Vector2i(start.x, start.y)].GetComponent<CheeseChaserTile>().SetIsStart(true);
        // The start tile is flagged on its CheeseChaserTile, but its marker object is deactivated
        // right after creation; the goal below is handled the same way.
        startTileRect.gameObject.SetActive(false);

        // Make goal
        RectTransform goalTileRect = Instantiate(tileGoalPrefab, generatedMap[new Vector2i(goal.x, goal.y)].transform);
        goalTileRect.transform.localScale = Vector3.one;
        goalTileRect.anchoredPosition = Vector3.zero;

        // Force raycast to solve Unity bug when ground canvas is another canvas
        goalTileRect.transform.localPosition = new Vector3(goalTileRect.transform.localPosition.x, goalTileRect.transform.localPosition.y, -1f);


        generatedUIRects.Add(goalTileRect);
        generatedMap[new Vector2i(goal.x, goal.y)].GetComponent<CheeseChaserTile>().SetIsGoal(true);
        goalTileRect.gameObject.SetActive(false);

        // Tiles count as 100 canvas units square. For example, a 540 by 960 canvas (uiScale 2 on a
        // 1080 by 1920 screen) with guiTop 160, margin 40 and a 6 by 8 grid gives scaleHeight =
        // 760 / 800 = 0.95 and scaleWidth = 500 / 600 ≈ 0.83.
        float scaleHeight = (((Screen.height / uiScale) - guiTop.rect.height) - margin) / (height * 100);
        float scaleWidth = ((Screen.width / uiScale) - margin) / (width * 100);

        // The height fit is used unless it would make the grid wider than the whole canvas width,
        // margin excluded. In the example 600 × 0.95 = 570 > 540, so the panel takes scaleWidth.
        if (width * 100 * scaleHeight > (Screen.width / uiScale))
        {
            tileMapGroundPanel.transform.localScale = new Vector3(scaleWidth, scaleWidth, scaleWidth);
        }
        else
        {
            tileMapGroundPanel.transform.localScale = new Vector3(scaleHeight, scaleHeight, scaleHeight);
        }
    }

    // Grid is 0 indexed
    private void GenerateMap(int width, int height, int holes, int stars)
    {
        // Reset start, goal and starPositions
        start = new Vector2i(UnityEngine.Random.Range(0, width), height - 1);
        // Goal is a random column in row 0, while start, set just above, is a random column in the
        // last row.
        goal = new Vector2i(UnityEngine.Random.Range(0, width), 0);
        starPositions.Clear();

        tilemap = new bool[width, height];

        // Set all tiles to walkable
        for (int i = 0; i < tilemap.GetLength(0); i++)
        {
            for (int j = 0; j < tilemap.GetLength(1); j++)
            {
                tilemap[i, j] = true;
            }
        }

        // Generate holes
        int holeCount = holes;
        // Draws random cells until the requested number of holes is set, skipping existing holes,
        // start and goal. The loop ends only if holes is below width × height - 2.
        while (holeCount > 0)
        {
            int randomX = UnityEngine.Random.Range(0, width);
            int randomY = UnityEngine.Random.Range(0, height);

            Vector2i hole = new Vector2i(randomX, randomY);

            if (tilemap[randomX, randomY] && !(hole.Equals(start) || hole.Equals(goal)))
            {
                tilemap[randomX, randomY] = false;
                holeCount -= 1;
            }
        }

        // Generate stars
        int starCount = stars;
        // This is a do-while, so at least one star is placed even when stars is 0. Stars go on
        // walkable cells other than start, goal or an existing star, and the loop needs that many
        // such cells left after the holes.
        do
        {
            int randomX = UnityEngine.Random.Range(0, width);
            int randomY = UnityEngine.Random.Range(0, height);

            Vector2i star = new Vector2i(randomX, randomY);

            if (tilemap[randomX, randomY] && !(star.Equals(start) || star.Equals(goal) || starPositions.Contains(star)))
            {
                starPositions.Add(new Vector2i(randomX, randomY));
                starCount -= 1;
            }
        } while (starCount > 0);

        // Sort the stars away from start
        starPositions.Sort(delegate(Vector2i v1, Vector2i v2)
        {
            // Ascending comparison of sqrMagnitude, so index 0 is the star nearest start.
            float dist1 = (v1 - start).sqrMagnitude;
            float dist2 = (v2 - start).sqrMagnitude;

            return dist1.CompareTo(dist2);
        }
        );
    }

    // Checks so no new part of path contains a point from any previous
    private bool PathContainPointFromPartialPath(List<Point> pP)
    {
        // If there are points in previous path
        if (path != null && path.Count > 0)
        {
            // For the first leg path is still empty, so only later legs can fail this check.
            foreach (Point p in pP)
            {
                if (path.Contains(p))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tries one route, from start through the stars in starOrder to goal, or from goal to start
    /// when reveredStartGoal is set. It fills path and returns true only if every leg is found and
    /// none overlaps an earlier leg. The second and third stars are visited only for numOfStars ≥ 2
    /// and numOfStars == 3.
    /// </summary>
    private bool Path(int numOfStars, int[] starOrder, bool reveredStartGoal, Prio prio = Prio.NONE)
    {
        // A fresh Grid on each call drops every block from earlier attempts, including the
        // temporary ones PartialPath leaves when a leg fails.
        gridTest = new Grid(width, height, tilemap);

        // RIGHT gives row j penalties starting at j + 1 in the rightmost column, rising by 10 /
        // width per column leftward. For example, with width 4, row 0 gives x = 3, 2, 1, 0 the
        // values 1, 3.5, 6, 8.5, and row 1 starts at 2.
        if (prio.Equals(Prio.RIGHT))
        {
            float nodeWeight = 0;
            float initRow = 1;

            for (int j = 0; j < gridTest.nodes.GetLength(1); j++)
            {
                nodeWeight = initRow;
                for (int i = gridTest.nodes.GetLength(0) - 1; i >= 0; i--)
                {
                    gridTest.nodes[i, j].penalty = nodeWeight;

                    nodeWeight += 10f / width;
                }

                initRow++;
            }
        }

        else if (prio.Equals(Prio.LEFT))
        {
            float nodeWeight = 0;
            float initRow = 1;

            for (int j = 0; j < gridTest.nodes.GetLength(1); j++)
            {
                nodeWeight = initRow;
                for (int i = 0; i < gridTest.nodes.GetLength(0); i++)
                {
                    gridTest.nodes[i, j].penalty = nodeWeight;

                    nodeWeight += 10f / width;
                }

                initRow++;
            }
        }

        path = new List<Point>();
        List<Point> partialPath = null;

        Point from = null;
        Point to = null;

        Point temp1 = null;
        Point temp2 = null;

        // Reversing swaps only the route's endpoints; PartialPath still blocks the start and goal
        // fields at their own positions.
        if (reveredStartGoal)
        {
            to = new Point(start.x, start.y);
            from = new Point(goal.x, goal.y);
        }
        else
        {
            from = new Point(start.x, start.y);
            to = new Point(goal.x, goal.y);
        }

        // If trying to get a star not present on tilemap
        if (starOrder[0] + 1 > starPositions.Count)
        {
            return false;
        }

        temp2 = new Point(starPositions[starOrder[0]].x, starPositions[starOrder[0]].y);

        partialPath = new List<Point>();

        // Start - Star1
        partialPath = PartialPath(from, temp2);

        if (partialPath.Count == 0 || PathContainPointFromPartialPath(partialPath))
        {
            path.Clear();
            return false;
        }

        // The point the search starts from (start, or goal when reversed) is added by hand because
        // the search result does not include it.
        partialPath.Insert(0, from);
        path.AddRange(partialPath);

        // Update temp variable
        temp1 = temp2;

        // Star1 - star2
        if (numOfStars >= 2)
        {
            // If trying to get a star not present on tilemap
            if (starOrder[1] + 1 > starPositions.Count)
            {
                path.Clear();
                return false;
            }

            temp2 = new Point(starPositions[starOrder[1]].x, starPositions[starOrder[1]].y);

            partialPath = PartialPath(temp1, temp2);

            if (partialPath.Count == 0 || PathContainPointFromPartialPath(partialPath))
            {
                path.Clear();
                return false;
            }

            path.AddRange(partialPath);

            // Update temp variable
            temp1 = temp2;
        }

        // Star2 - star3
        if (numOfStars == 3)
        {
            // If trying to get a star not present on tilemap
            if (starOrder[2] + 1 > starPositions.Count)
            {
                path.Clear();
                return false;
            }

            temp2 = new Point(starPositions[starOrder[2]].x, starPositions[starOrder[2]].y);

            partialPath = PartialPath(temp1, temp2);

            if (partialPath.Count == 0 || PathContainPointFromPartialPath(partialPath))
            {
                path.Clear();
                return false;
            }

            path.AddRange(partialPath); 

            // Update temp variable
            temp1 = temp2;
        }

        // Star3 - goal
        partialPath = PartialPath(temp1, to);

        if (partialPath.Count == 0 || PathContainPointFromPartialPath(partialPath))
        {
            path.Clear();
            return false;
        }

        path.AddRange(partialPath);

        // On success gridTest keeps the blocks laid by all legs, and path holds the cells in
        // travel order.
        return true;
    }

    /// <summary>
    /// Finds one leg on gridTest with Pathfinding.FindPath. Before the search it marks start, goal
    /// and star cells unwalkable unless they are this leg's endpoints, so the leg cannot pass
    /// through them. After a successful search it blocks the leg's cells and from, reopens to, and
    /// restores the temporarily blocked cells.
    /// </summary>
    private List<Point> PartialPath(Point from, Point to)
    {
        List<Node> tempWalkableList = new List<Node>();

        Node node;

        Node[,] nodeGrid = gridTest.nodes;
        int nodeGridWidth = nodeGrid.GetLength(0), nodeGridHeight = nodeGrid.GetLength(1);

        for (int i = 0; i < nodeGridWidth; i++)
        {
            for (int j = 0; j < nodeGridHeight; j++)
            {
                node = nodeGrid[i, j];

                Point startPoint = new Point(start.x, start.y);
                Point goalPoint = new Point(goal.x, goal.y);

                Point pointNode = new Point(node.gridX, node.gridY);

                // If the node is start node
                if (pointNode.Equals(startPoint) && !startPoint.Equals(from) && !startPoint.Equals(to))
                {
                    // Only cells still walkable here are recorded, so cells already blocked by
                    // earlier legs stay blocked when the list is restored below.
                    if (node.walkable)
                    {
                        node.walkable = false;
                        tempWalkableList.Add(node);
                    }
                }

                // If the node is goal node
                else if (pointNode.Equals(goalPoint) && !goalPoint.Equals(from) && !goalPoint.Equals(to))
                {
                    if (node.walkable)
                    {
                        node.walkable = false;
                        tempWalkableList.Add(node);
                    }
                }

                // If the node is star node
                else
                {
                    foreach (Vector2i star in starPositions)
                    {
                        Point starPoint = new Point(star.x, star.y);

                        if (starPoint.Equals(pointNode) && !starPoint.Equals(from) && !starPoint.Equals(to))
                        {
                            if (node.walkable)
                            {
                                node.walkable = false;
                                tempWalkableList.Add(node);
                            }
                        }
                    }
                }
            }
        }

        List<Point> bestPath = Pathfinding.FindPath(gridTest, from, to);

        // If no path could be discovered
        if (bestPath.Count == 0)
        {
            // Returning here skips the restore loop and leaves the temporary blocks on gridTest.
            // Path then returns false, and the next Path call builds a new grid.
            return bestPath;
        }

        // Block new start-node
        if (from.x.Equals(start.x) && from.y.Equals(start.y))
        {
            gridTest.nodes[from.x, from.y].walkable = false;
        }

        // Block the new part of path
        gridTest.nodes[from.x, from.y].walkable = false;
        foreach (Point p in bestPath)
        {
            gridTest.nodes[p.x, p.y].walkable = false;
        }
        // Deblock the to - point
        gridTest.nodes[to.x, to.y].walkable = true;

        // Reset stars, goal and start back to previous state
        foreach (Node n in tempWalkableList)
        {
            n.walkable = true;
        }

        return bestPath;
    }
}
