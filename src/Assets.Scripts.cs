// The namespace the project's scripts folder declares. TimeController imports it; nothing it uses
// lives in it, so it is declared here empty.
namespace Assets.Scripts
{
}
