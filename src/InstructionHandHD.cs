/*
 * Moves a tutorial pointer made of a ring and two arrows. TouchCheek puts the ring on the jaw
 * marker with the cheek arrow. DragDog puts it just above a plate with the drag arrow. Each method
 * hides the other's arrow, and Stop hides all three.
 */
using UnityEngine;
using DG.Tweening;

public class InstructionHandHD : MonoBehaviour {
    
    public GameObject ringObject, arrowObject, dArrowObject, jawRingPos;
    public Vector3 touchCheekArrowIndent, dragDogArrowIndent;

    public void TouchCheek()
    {
        arrowObject.SetActive(false);
        Vector3 newPos = jawRingPos.transform.position;
        newPos.z = ringObject.transform.position.z;
        ringObject.transform.position = newPos;
        ringObject.SetActive(true);
        dArrowObject.transform.position = newPos + touchCheekArrowIndent;
        dArrowObject.SetActive(true);
    }
    public void DragDog(Vector3 position)
    {
        dArrowObject.SetActive(false);
        position.z = ringObject.transform.position.z;
        // The ring keeps its own depth and sits 1.25 units above the plate's position.
        position += new Vector3(0, 1.25f);
        ringObject.transform.position = position;
        ringObject.SetActive(true);
        arrowObject.transform.position = position + dragDogArrowIndent;
        arrowObject.SetActive(true);
    }
    public void Stop(){
        ringObject.SetActive(false);
        arrowObject.SetActive(false);
        dArrowObject.SetActive(false);
    }
}
