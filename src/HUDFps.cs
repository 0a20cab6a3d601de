/*
 * Destroys its own GameObject on Awake in play mode. Outside play mode, it empties the Text on the
 * same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFps : MonoBehaviour
{
	private void Awake()
	{
		if (Application.isPlaying)
		{
			Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			Text component = base.GetComponent<Text>();
			if (component != null)
			{
				component.text = string.Empty;
			}
		}
	}
}
