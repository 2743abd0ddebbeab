/*
 * Holds a placed block's size and draws it. SetUpBlock stores the world size, builds a Rect from
 * the center position and crops a sprite to that size. rectLeftPos and rectRightPos give the edges
 * from the x center and areaSize; IceBlock and IceBlockCalculations compare blocks by them.
 */
using UnityEngine;

public class IceBlockBuilt : MonoBehaviour
{
    public Sprite iceBlockSprite;
    public Rect rect;
    public Vector2 areaSize;

    public GameObject spriteObject;

    public GameObject LeftSide;
    public GameObject RightSide;

    public float rectLeftPos
    {
        get
        {
            return transform.position.x - areaSize.x / 2;
        }
    }
    
    public float rectRightPos
    {
        get
        {
            return transform.position.x + areaSize.x / 2;
        }
    }

    private void Start()
    {
        // Requires a scene object named BlockFolder.
        transform.SetParent(GameObject.Find("BlockFolder").transform);
    }

    public void SetUpBlock(Vector3 startPosition, Vector2 rectSize, Sprite iceSprite, Rect oldBlockRect)
    {
        areaSize = rectSize;
        iceBlockSprite = iceSprite;
        // areaSize must be set before PositionSprite, which reads the edges through it.
        rect = CreateRect(startPosition, areaSize);
        PositionSprite(rect, oldBlockRect);
    }

    public Rect CreateRect(Vector3 position, Vector2 rectSize)
    {
        // Converts a center to the bottom-left corner that Rect expects: center (1, 3) with size
        // (2, 0.5) gives position (0, 2.75).
        position.x -= rectSize.x / 2;
        position.y -= rectSize.y / 2;

        return new Rect(new Vector2(position.x, position.y), rectSize);
    }

    public void PositionSprite(Rect rectangle, Rect previousRect)
    {
        // Sizes convert at 100 pixels per world unit, so a 1.5-wide block crops 150 pixels of the
        // texture, and the left-middle pivot lets the sprite sit at rectLeftPos.
        var rect = new Rect(iceBlockSprite.rect.position, new Vector2(rectangle.size.x*100, rectangle.size.y*100));

        var sprite = Sprite.Create(iceBlockSprite.texture, rect, new Vector2(0f, 0.5f), 100f);

        spriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
        spriteObject.transform.position = new Vector3(rectLeftPos, spriteObject.transform.position.y);

        // The side pieces are hidden when the block is narrower than two side widths; otherwise
        // each is inset one side width from its edge and placed one unit further along z.
        if (rect.width < IceBlockSpawner.sideWidth * 100 * 2)
        {
            LeftSide.SetActive(false);
            RightSide.SetActive(false);
        }
        else
        {
            LeftSide.transform.position = new Vector3(rectLeftPos + IceBlockSpawner.sideWidth, spriteObject.transform.position.y, spriteObject.transform.position.z + 1);
            RightSide.transform.position = new Vector3(rectRightPos - IceBlockSpawner.sideWidth, spriteObject.transform.position.y, spriteObject.transform.position.z + 1);
        }
    }
}
