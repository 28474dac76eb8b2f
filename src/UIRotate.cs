/*
 * Turns the object 5 degrees about z on every physics step, so its speed follows the fixed
 * timestep rather than the frame rate.
 */
using UnityEngine;

public class UIRotate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    private void FixedUpdate()
    {
        //循环旋转3d物体
        Vector3 rotation = transform.localEulerAngles;
        transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z - 5);
    }
}
