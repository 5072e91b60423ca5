// Stand-in for the LayoutExtensions UI package: the project's scripts only import the namespace and call
// nothing from it.
namespace LayoutExtensions
{
    public static class LayoutExtensionsNamespace
    {
    }
}
