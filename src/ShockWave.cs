/*
 * Plays the assigned audio source when a collider tagged Player enters this object's trigger;
 * other colliders are ignored.
 */
using UnityEngine;

public class ShockWave : MonoBehaviour
{
    // Start is called before the first frame update
    public AudioSource shockwaveSound;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        bool isPlayerNear = other.gameObject.tag == "Player";

        if (isPlayerNear)
        {
            shockwaveSound.Play();
        }
    }
}
