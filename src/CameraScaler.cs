/*
 * Sets the orthographic size on enable, in edit mode too, so the visible width follows
 * horizontalResolution at any aspect ratio.
 */
using UnityEngine;
[RequireComponent (typeof (Camera))]
[ExecuteInEditMode]
public class CameraScaler : MonoBehaviour 
{
	[SerializeField] public int nextUpdate = 0;
	[SerializeField] public float horizontalResolution = 550;

	void OnEnable()
	{
		UpdateOrthographicSize ();
	}

	void Update()
	{
	}

	void UpdateOrthographicSize(){
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// Size is half the view height, so width is horizontalResolution/100 units: 550 at 16:9
		// gives 550/1.778/200 ≈ 1.55.
		GetComponent<Camera>().orthographicSize = horizontalResolution / aspectRatio / 200F;
	}
}
