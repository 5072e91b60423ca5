// Stand-in for the RuntimeGradientExample procedural background component: only what the project's scripts
// call (it is enabled and disabled); nothing is drawn.
using UnityEngine;

public class RuntimeGradientExample : MonoBehaviour
{
}
