// Stand-in for the MaterialUI asset's ScreenView: its children are the screens, in index order. A
// transition activates the target screen and then deactivates the one shown before.
using UnityEngine;

namespace MaterialUI
{
	public class ScreenView : MonoBehaviour
	{
		public int currentScreen;

		public void Transition(string screenName)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).name == screenName)
				{
					Transition(i);
					return;
				}
			}
			Debug.LogError("No screen named " + screenName);
		}

		public void Transition(int screenIndex)
		{
			int previous = currentScreen;
			currentScreen = screenIndex;
			transform.GetChild(screenIndex).gameObject.SetActive(true);
			if (previous != screenIndex) transform.GetChild(previous).gameObject.SetActive(false);
		}

		public void NextScreen(bool wrap)
		{
			if (currentScreen + 1 < transform.childCount) Transition(currentScreen + 1);
			else if (wrap) Transition(0);
		}

		public void PreviousScreen(bool wrap)
		{
			if (currentScreen > 0) Transition(currentScreen - 1);
			else if (wrap) Transition(transform.childCount - 1);
		}
	}
}
