// Stand-in for the ArabicSupport text package: the project's scripts only import the namespace and call
// nothing from it.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
    }
}
