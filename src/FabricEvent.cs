/*
 * On wake, a component with an assigned asset replaces itself with a Fabric EventListener set to
 * the asset's event name.
 */
using Fabric;
using UnityEngine;

public class FabricEvent : MonoBehaviour
{
    public FabricAudioAsset asset;

    public void Awake()
    {
        if (asset != null) 
        {
            var eventListener = gameObject.AddComponent<EventListener> ();
            eventListener._eventName = asset.eventName;
            // Without an asset, the component stays as it is.
            Destroy (this);
        }
    }
}
