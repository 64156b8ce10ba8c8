// Stand-in for namespaces the game only names in `using` lines (TextMesh Pro and studio libraries not shipped here).
namespace MelmetiaEx
{
}
namespace TMPro
{
}
namespace VP
{
}
namespace UIEvents
{
}
namespace SeganWeb
{
}
namespace Novel
{
}
