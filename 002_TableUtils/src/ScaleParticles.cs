/*
 * Scales every particle system under this object relative to its sizes at Awake. Awake flattens
 * each system's start size, plus the renderer's length and velocity scale when it has a renderer,
 * into one list. UpdateScale rereads that list in the same order with a running index, so the
 * child systems must not change between the two calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScaleParticles : MonoBehaviour
{
    List<float> initialSizes = new List<float>();

    void Awake()
    {
        ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>(); 
        foreach(ParticleSystem system in systems) {
            initialSizes.Add (system.startSize); 
            
            ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
            if(renderer)
            {
                initialSizes.Add (renderer.lengthScale);
                initialSizes.Add (renderer.velocityScale);
            }
        }
    }

    public void UpdateScale(float multiply)
    {     
        int index = 0;
        
        ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>(); 
        foreach(ParticleSystem system in systems) {
            // The stored value is used, so calls don't compound: a start size of 0.5 with multiply
            // 2 gives 1 every time.
            system.startSize = initialSizes[index++] * multiply;
            
            ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
            if(renderer)
            {
                renderer.lengthScale = initialSizes[index++] * multiply;
                renderer.velocityScale = initialSizes[index++] * multiply;
            }
        }
    }
}
