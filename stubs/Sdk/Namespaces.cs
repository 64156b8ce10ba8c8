// Stand-in for namespaces the game only names in `using` lines (TextMesh Pro and studio libraries not shipped here).
namespace MelmetiaEx
{
	internal static class Placeholder
	{
	}
}

namespace TMPro
{
	internal static class Placeholder
	{
	}
}

namespace VP
{
	internal static class Placeholder
	{
	}
}

namespace UIEvents
{
	internal static class Placeholder
	{
	}
}

namespace SeganWeb
{
	internal static class Placeholder
	{
	}
}

namespace Novel
{
	internal static class Placeholder
	{
	}
}
