using Book;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartUpReachesTheShelfWithTheSampleBooksAndTheIntro()
	{
		using (var h = new Harness().ToShelf())
		{
			Assert.Equal(3, BookManager.books.Count);
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			Assert.Contains("[State_Vitrine]", Commands.Show());
		}
	}
}
