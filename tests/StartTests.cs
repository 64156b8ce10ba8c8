/*
 * Checks a fresh start: three books load, the shelf state is shown, and the intro, daily reward
 * and nickname prompt open in that order, with confirming the prompt opening the profile.
 */
using Book;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartUpReachesTheShelfThenQueuesTheIntroDailyRewardAndNicknamePrompt()
	{
		using (var h = new Harness().ToShelf())
		{
			Assert.Equal(3, BookManager.books.Count);
			h.Run(() => h.game.CurrentPopup is Popup_Tutorial);
			Assert.Contains("[State_Vitrine]", Commands.Show());
			h.Do("tap Popup_Tutorial.Exit");
			h.Run(() => h.game.CurrentPopup is Popup_DailyReward);
			h.Do("tap Popup_DailyReward.OnCloseButton");
			h.Run(() => h.game.CurrentPopup is Popup_ConfirmBox);
			Assert.Contains(111057.Localized(), Commands.Show());
			h.Do("tap Popup_ConfirmBox.OnConfirm true");
			Assert.IsType<Popup_Profile>(h.game.CurrentPopup);
		}
	}
}
