/*
 * Posts a fixed Fabric sound event on this object at each left mouse click.
 */
using Fabric;
using UnityEngine;

public class TestingFabric : MonoBehaviour
{

	void Update ()
    {
        if (Input.GetMouseButtonDown(0))
        {
            EventManager.Instance.PostEvent("SFX/menu/nav", EventAction.PlaySound, gameObject);
        }
	}
}
