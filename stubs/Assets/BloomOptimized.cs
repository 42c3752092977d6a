// Stand-in for Unity's standard image effect BloomOptimized: there is no renderer here, so it is a
// camera component that the graphics settings switch on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
	}
}
