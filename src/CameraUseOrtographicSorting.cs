/*
 * Sets the main camera to sort transparent objects orthographically whenever this component is
 * enabled, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraUseOrtographicSorting : MonoBehaviour
{
	void OnEnable()
	{
		Camera.main.transparencySortMode = TransparencySortMode.Orthographic;
	}
}
