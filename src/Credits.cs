/*
 * Exposes one method that opens the given URL through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Credits : MonoBehaviour
{
	public void OpenWebsite(string url)
	{
		Application.OpenURL(url);
	}
}
