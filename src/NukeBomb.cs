/*
 * Spawns a copy of Prefab at this object's position and rotation once for each press of the Fire1
 * button, not while it is held.
 */
using UnityEngine;

public class NukeBomb : MonoBehaviour
{
    public GameObject Prefab;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Fire1"))  // Input.GetButtonDown("Fire1") checks if the Left Mouse Button is pressed down (single press, not held).
        {
            Instantiate(Prefab, this.transform.position, this.transform.rotation);
        }
    }
}
