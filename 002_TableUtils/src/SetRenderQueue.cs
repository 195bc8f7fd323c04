/*
 * Overrides this object's material render queue once at Start, then removes itself.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
    public int _renderQueue;

	void Start ()
    {
        // A value of zero or below, or no renderer, leaves the queue unchanged.
        if (0 < _renderQueue && null != gameObject.GetComponent<Renderer>() && null != gameObject.GetComponent<Renderer>().material) 
        {
            gameObject.GetComponent<Renderer>().material.renderQueue = _renderQueue;
        }

        // 한 번만 처리하면 되기 때문에 스스로 Destroy
        Destroy(this);
    }
}
