using UnityEngine;

public class Luoxuanjiang : MonoBehaviour
{
    [Range(-1,1)]
    public float rotateSpeedRate = 1f;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Full rate gives 400 degrees per second; a negative rate spins the other way.
        transform.Rotate(-Vector3.forward * Time.deltaTime * rotateSpeedRate * 400f);
    }
}
