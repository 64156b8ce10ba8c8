// Stand-in for the Unity player: builds the game's scene (its root objects and their scene values).
using UnityEngine;

public static class Scene
{
	public static Game game;

	/// <summary>
	/// Creates the scene's root objects as the scene file would: the Game (with its Network, PurchaseSystem and
	/// VideoAdManager) and the AnalyticsManager. Scene values are set on the prefab before it wakes.
	/// </summary>
	public static Game Load(string serverAddress, Network.Market market, string dataFolder)
	{
		Application.persistentDataPath = dataFolder;
		var prefab = Resources.Load<Game>("Game");
		prefab.network.addressList = new[] { serverAddress.EndsWith("/") ? serverAddress : serverAddress + "/" };
		prefab.network.market = market;
		prefab.tutorials.intro = Resources.Load<TutorialConfig>("Tutorials/Intro_1");
		prefab.tutorials.vitrinInfo = Resources.Load<TutorialConfig>("Tutorials/VitrinInfo");
		prefab.tutorials.cancelStory = Resources.Load<TutorialConfig>("Tutorials/CancelStory");
		prefab.tutorials.comingSoon = Resources.Load<TutorialConfig>("Tutorials/ComingSoon");
		// Parts that the prefabs carry beside the fields their scripts name.
		prefab.gameObject.AddComponent<Canvas>();
		var bookView = Resources.Load<State_BookView>("State_BookView");
		bookView.gameObject.AddComponent<MusicPlayer>();
		foreach (var dialog in new DialogChoice[] { bookView.prefabNarratorDialog, bookView.prefabLeftDialog, bookView.prefabRightDialog })
		{
			var theme = dialog.dialogText.gameObject.AddComponent<ThemeHandler>();
			theme.targetText = dialog.dialogText;
			theme.targetImage = dialog.balloon.GetComponent<UnityEngine.UI.Image>();
			theme.imageType = dialog is DialogCharacter ? ThemeHandler.ImageType.CharacterBalloon : ThemeHandler.ImageType.NarratorBalloon;
		}
		Resources.Load<State_Vitrine>("State_Vitrine").nativeBanner.AddComponent<UnityEngine.UI.Button>();
		Resources.Load<State_Vitrine>("State_Vitrine").specialOffer.AddComponent<VitrinSpecialOffer>();
		Resources.Load<Popup_SpecialOffer>("Popup_SpecialOffer").tutorialDialog.gameObject.AddComponent<SimpleAnimation>();
		foreach (var item in Resources.Load<Popup_DailyReward>("Popup_DailyReward").GetComponentsInChildren<DailyRewardItem>(true))
			item.claimButton.gameObject.AddComponent<Animation>();
		Resources.Load<Popup_DailyReward>("Popup_DailyReward").baseItem.gameObject.SetActive(false);
		InTag(Resources.Load<Popup_SelectCharacter>("Popup_SelectCharacter").prefab.priceLabel);
		InTag(Resources.Load<Popup_EditCharacter>("Popup_EditCharacter").priceLabel);
		InTag(Resources.Load<Popup_EditCharacter>("Popup_EditCharacter").playerGemsLabel);
		Object.Instantiate(Resources.Load<AnalyticsManager>("AnalyticsManager")).name = "AnalyticsManager";
		game = Object.Instantiate(prefab);
		game.name = "Game";
		return game;
	}

	/// <summary>A price label sits in a tag of its own, which the code hides for a free item.</summary>
	static void InTag(Component label)
	{
		var tag = Resources.Load<RectTransform>(label.transform.parent.name + "/" + label.name + "Tag");
		tag.name = label.name + "Tag";
		tag.SetParent(label.transform.parent, false);
		label.transform.SetParent(tag, false);
	}
}
