/*
 * Serializable class that holds no data and has only an empty constructor.
 */
using UnityEngine;


[System.Serializable]
public class StoreColors
{
    public StoreColors()
    {

    }
}
