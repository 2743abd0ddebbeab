/*
 * Declares an empty behaviour; attaching it adds no logic.
 */
using UnityEngine;

public class LeavingNossleTrigger : MonoBehaviour {
}
