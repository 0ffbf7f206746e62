/*
 * Makes the Light on this object flicker every frame while flicker is true, scaling intensity down
 * from the value cached in Awake.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    public bool flicker = true;
    public float flickerIntensity = 0.5f; 

    void Awake()
    {
        lightComp = gameObject.GetComponent<Light>();
        baseIntensity = lightComp.intensity;
    }

    void Update()
    {
        if (flicker)
        {
            float noise = Mathf.PerlinNoise(Random.Range(0f, 1000f), Time.time);
            // With a base of 2 and flickerIntensity 0.5, intensity stays between 1.5 and 2.
            lightComp.intensity = Mathf.Lerp(baseIntensity - flickerIntensity, baseIntensity, noise);
        }
    }

    private float baseIntensity;
    private Light lightComp;
}
