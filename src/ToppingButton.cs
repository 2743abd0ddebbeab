/*
 * On-screen button for one topping: pressing it makes the chef squirt that topping and greys the
 * button, and releasing it stops the squirt and turns the button white again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToppingButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public HotdogToppings topping;
	public KeyCode editorTestKey;

	private SpriteRenderer buttonSprite;
	private Color grey = new Color(0.8f,0.8f,0.8f,1.0f); 
    	
	void Start ()
	{ 
		buttonSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();	
	}
	
    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses are ignored while no round is running, but releases always stop the squirt, so a
        // squirt cannot be left on.
        if (MiniGameController.Current.GameIsRunning())
        {
            OctoChef.SquirtTopping(topping, true);
            buttonSprite.color = grey;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OctoChef.SquirtTopping(topping, false);
        buttonSprite.color = Color.white;
	}
}
