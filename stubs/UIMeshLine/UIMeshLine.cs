// Stand-in for the UIMeshLine UI package: only what the project's scripts call; a state holder, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

public class UIMeshLine : Graphic
{
}
