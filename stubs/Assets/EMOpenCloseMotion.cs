// Stand-in for the UI asset's open/close motion: Open shows its object; with closeAfter set, the
// object hides itself again that many seconds later.
using UnityEngine;

public class EMOpenCloseMotion : MonoBehaviour
{
	public float closeAfter;
	float closeAt = -1f;

	public void Open(bool animated)
	{
		gameObject.SetActive(true);
		closeAt = closeAfter > 0f ? Time.time + closeAfter : -1f;
	}

	void Update()
	{
		if (closeAt >= 0f && Time.time >= closeAt)
		{
			closeAt = -1f;
			gameObject.SetActive(false);
		}
	}
}
