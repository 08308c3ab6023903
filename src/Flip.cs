using UnityEngine;

public class Flip : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
        Invoke("Spin", 2f);
    }

    void Spin()
    {
        GetComponent<Rigidbody>().angularVelocity = new Vector3(20f, 0, 0);
    }
}
