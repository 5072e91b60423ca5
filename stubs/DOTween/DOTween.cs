// Stand-in for DOTween (DG.Tweening): the project's scripts only import the namespace and call no tween,
// so the namespace holds just the library's entry class.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
