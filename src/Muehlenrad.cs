using UnityEngine;

public class Muehlenrad : MonoBehaviour
{
	private float zrot;
	// Use this for initialization
	void Start()
	{
		zrot=0.0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Rotates about the local Z axis at 50 degrees per second; zrot grows without bound, Unity
		// wraps the angle.
		zrot+=Time.deltaTime*50f;
		transform.localEulerAngles = new Vector3(0.0f, 0.0f, zrot);
		
	}
}
