/*
 * An order ticket shown with each hotdog wagon. Reset gives it the next number, picks which of the
 * two toppings are ordered, shows markers for those toppings with all checks cleared, and slides
 * the ticket in. The wagon ticks off toppings through CheckTopping as they are applied and calls
 * HasOrderedTopping when scoring. The order counter is static, shared by all tickets, and reset at
 * the start of each game.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HotdogOrder : MonoBehaviour
{
    public GameObject[] toppingMarkers;
    public GameObject[] checks;
    public Text text;

    private static int orderNumber = 0;
    private bool[] orderedToppings;

    public static HotdogOrder Create()
    {
        GameObject hotdogOrder = Instantiate(Resources.Load("CatchUp/HotdogOrder")) as GameObject;
        return hotdogOrder.GetComponent<HotdogOrder>();
    }

    public static void ResetOrderNumberCount()
    {
        orderNumber = 0;
    }

    public void Reset()
    {
        // Numbers run 1, 2, 3 and so on across all wagons since the last ResetOrderNumberCount.
        orderNumber++;
        text.text = "Order #" + orderNumber;
        orderedToppings = CreateNewToppingsOrder();
        SetCheckMarksToMatchOrder();
        MoveIn();
    }

    public void MoveIn()
    {
        transform.position = new Vector3(0.0f, transform.position.y, transform.position.z);
        // From() tweens from local x -5 to the position just set, so the ticket slides in from the
        // left and overshoots slightly.
        transform.DOLocalMoveX(-5.0f, 0.5f).From().SetEase(Ease.OutBack);
    }

    public void MoveOut()
    {
        transform.DOLocalMoveX(5.0f, 0.25f).SetEase(Ease.InBack);
    }

    private bool[] CreateNewToppingsOrder()
    {
        bool[] newOrderedToppings = new bool[2];
        int nrOfToppings = GetRandomNrofToppings();
        RandomPool pool = new RandomPool(2);

        for (int toppingsCounter = 0; toppingsCounter < nrOfToppings; toppingsCounter++)
        {
            // Each draw marks one topping index as ordered; one or two draws are made.
            newOrderedToppings[pool.GetRandomNumber()] = true;
        }
        return newOrderedToppings;
    }

    private int GetRandomNrofToppings()
    {
        float randomFloat = Random.Range(0.0f, 1.0f);

        // Roughly 40% of orders get one draw and the rest get two.
        if (randomFloat <= 0.4f)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    private void SetCheckMarksToMatchOrder()
    {
        for (int toppingMarkerIndex = 0; toppingMarkerIndex < orderedToppings.Length; toppingMarkerIndex++)
        {
            toppingMarkers[toppingMarkerIndex].SetActive(orderedToppings[toppingMarkerIndex]);
            checks[toppingMarkerIndex].SetActive(false);
        }
    }

    public void CheckTopping(HotdogToppings topping)
    {
        // Unordered toppings get no check mark; the wagon penalises them with its own ticker.
        if (HasOrderedTopping(topping))
            checks[(int)topping].SetActive(true);
    }

    public bool HasOrderedTopping(HotdogToppings topping)
    {
        return orderedToppings[(int)topping];
    }
}
