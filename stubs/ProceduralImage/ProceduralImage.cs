// Stand-in for the ProceduralImage UI package (UnityEngine.UI.ProceduralImage): only what the project's
// scripts call. A ProceduralImage is an Image (colour and enabled state), nothing is drawn.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }
}
