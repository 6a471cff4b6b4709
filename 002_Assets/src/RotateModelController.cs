/*
 * Spins the object about the vertical axis at RotateSpeed degrees per second, in world or local
 * space.
 */
using UnityEngine;

public class RotateModelController : MonoBehaviour
{
    public bool NeedUp=true;
    public float RotateSpeed = 30.0f;
    public void ChangeValue(float value)
    {
        RotateSpeed = value;
    }
    // Update is called once per frame
    void Update ()
	{
	    if (NeedUp)
	    {
            // World space keeps the spin upright even if the object is tilted.
            transform.Rotate(Vector3.up, RotateSpeed * Time.deltaTime,Space.World);
        }
	    else
	    {
	        transform.Rotate(Vector3.up, RotateSpeed * Time.deltaTime);
        }
	}
}
