/*
 * Moves a Rigidbody forward at a constant speed and turns it 90 degrees left or right on each
 * arrow key press.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class TracerController : MonoBehaviour
{
    private Rigidbody myRigidbody;

    public float baseVelocity = 5;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();
        myRigidbody.velocity = transform.forward * baseVelocity;
    }

    void Update()
    {
        float rotation = 0;

        if(Input.GetKeyDown(KeyCode.LeftArrow))
        {
            rotation = -90;
        }
        else if(Input.GetKeyDown(KeyCode.RightArrow))
        {
            rotation = 90;
        }

        if(rotation != 0)
        {
            transform.Rotate(0, rotation, 0);
            // Rotating the transform does not turn the existing velocity, so the velocity is aimed
            // again along the new forward.
            myRigidbody.velocity = transform.forward * baseVelocity;
        }
    }
}
