// Jobs 1-6: splash, loading, title screen, parents' gate and select screen, driven as a user does.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	/// <summary>
	/// While the parents' dialog is open, all four buttons have their colliders disabled; closing
	/// the dialog enables them again.
	/// </summary>
	static readonly string[] TitleButtons = { "Play", "CompanyLogo", "ForParents", "GardenFarm" };

	/// <summary>
	/// Single throws if the name is missing or shared, so each lookup also checks that the name is
	/// unique.
	/// </summary>
	static GameObject Find(string name)
	{
		return Object.FindObjectsOfType<GameObject>().Single(g => g.name == name);
	}

	static string Attachments(GameObject character, string part)
	{
		// The renderer's shows string lists the skin ("skin Name:") and "slot=region" pairs, which
		// the asserts search.
		return character.transform.Find(part).renderer.shows;
	}

	[Fact]
	public void SplashGoesToTheTitleScreenThroughLoadingOnceMaterialsAreLoaded()
	{
		Load("Splash");
		// With materials not loaded, the splash stops at Loading; it moves on to the title screen
		// only after the flag is set.
		GameManager.Instance.materialsAreLoaded = false;
		Type("wait 5");
		Assert.Equal("Loading", Application.loadedLevelName);
		GameManager.Instance.materialsAreLoaded = true;
		Type("wait 2");
		Assert.Equal("StartScreen", Application.loadedLevelName);
		Assert.Contains("Sound: splash", Output);
		// Both log lines must exist, and Loading must come before StartScreen, because the upper
		// bound is the StartScreen index.
		Assert.InRange(Output.IndexOf("Scene loaded: Loading"), 0, Output.IndexOf("Scene loaded: StartScreen"));
	}

	[Fact]
	public void LoadingScreenClickLoadsItsLevel()
	{
		Load("Loading");
		Type("wait 1");
		Assert.Equal("Loading", Application.loadedLevelName);
		// Without input the screen stays on Loading, and a click anywhere starts the level load.
		Type("click 100 100", "wait 0.5");
		Assert.Equal("StartScreen", Application.loadedLevelName);
	}

	[Fact]
	public void TitleScreenBuildsAndCostumesBothCharactersKeptAcrossLoads()
	{
		Load("StartScreen");
		Type("wait 0.1");
		// Both characters are made on the first title-screen load; the reload must reuse the same
		// objects.
		GameObject left = GameManager.Instance.leftSpineCharacter, right = GameManager.Instance.rightSpineCharacter;
		Assert.Equal(new[] { "LeftCharacter", "RightCharacter" }, new[] { left.name, right.name });
		Load("StartScreen");
		Type("wait 0.1");
		Assert.Same(left, GameManager.Instance.leftSpineCharacter);
		Assert.Same(right, GameManager.Instance.rightSpineCharacter);
		foreach (GameObject character in new[] { left, right })
		{
			// The Unity object must still be alive after the reload.
			Assert.True(character);
			string face = Attachments(character, "FaceAnimation"), body = Attachments(character, "BodyAnimation");
			// The theme comes from the worn hat; "head_gear=Clown/1.Headgear/hat_3" gives "Clown".
			// Every other costume slot must use that same theme.
			string theme = Regex.Match(face, "head_gear=(\\w+)/1.Headgear/hat_\\d").Groups[1].Value;
			Assert.NotEmpty(theme);
			Assert.Contains("face_acc=" + theme + "/3.Faceacc/", face);
			foreach (string slot in new[] { "neck_acc", "waist_acc", "upper_clothes", "lower_clothes", "left_sleeve", "right_sleeve", "left_shoe", "right_shoe" })
				Assert.Contains(slot + "=" + theme + "/", body);
		}
	}

	[Fact]
	public void PlayOpensTheSelectScreenAfterItsTween()
	{
		Load("StartScreen");
		// At 0.4 s the title screen is still shown, and by 0.6 s the select screen is loaded,
		// which bounds the tween's length.
		Type("click Play", "wait 0.4");
		Assert.Contains("Sound: play_button", Output);
		Assert.Equal("StartScreen", Application.loadedLevelName);
		Type("wait 0.2");
		Assert.Equal("SelectScreen", Application.loadedLevelName);
	}

	// Opens the parents' dialog with a button and returns the swipe it asks for ("left", "right", "up", "down").
	static string OpenParentsDialog(string button)
	{
		Type("click " + button);
		// The dialog is found while it is active and kept, so the same object can be checked after
		// it hides.
		Assert.True(Find("ParentsDialog").activeSelf);
		Assert.All(TitleButtons, b => Assert.False(Find(b).collider.enabled));
		string text = Find("BodyText").GetComponent<GUIText>().text;
		// The body text must name exactly one direction in ">dir<" form, or Single throws.
		return new[] { "left", "right", "up", "down" }.Single(d => text.Contains(">" + d + "<"));
	}

	// A two-finger swipe of 300 pixels in a direction, or against it.
	static void Swipe(string direction, bool backwards = false)
	{
		int sign = backwards ? -1 : 1;
		// Screen y grows upwards, so up is +300; backwards flips the sign, and "left" backwards
		// runs from x 400 to 700.
		int dx = direction == "left" ? -300 : direction == "right" ? 300 : 0, dy = direction == "down" ? -300 : direction == "up" ? 300 : 0;
		Type("swipe 2 400 384 " + (400 + sign * dx) + " " + (384 + sign * dy));
	}

	static void AssertButtonsBack()
	{
		Assert.All(TitleButtons, b => Assert.True(Find(b).collider.enabled));
	}

	[Theory]
	[InlineData("CompanyLogo", "http://company.example/")]
	[InlineData("ForParents", "http://apps.company.example/for-parents-costume-party/")]
	public void ParentsGateRightSwipeShowsTheWebViewAndBackButtonClosesIt(string button, string url)
	{
		Load("StartScreen");
		string direction = OpenParentsDialog(button);
		GameObject dialog = Find("ParentsDialog");
		Swipe(direction);
		Assert.False(dialog.activeSelf);
		// The web view opens at the button's URL; the back button must hide it and bring the
		// buttons back.
		Assert.Contains("WebView show: " + url, Output);
		GameObject browser = Find("WebBrowser");
		Type("click backButton");
		Assert.False(browser.activeSelf);
		Assert.Contains("WebView hide: " + url, Output);
		AssertButtonsBack();
	}

	[Fact]
	public void ParentsGateRightSwipeInEachDirectionOnGardenFarmOpensTheStoreLink()
	{
		Load("StartScreen");
		// Seeded after the title screen seeds from the clock, so the same directions are asked each run.
		Type("wait 0.1");
		// Seeded after the title screen's own seeding so that the run is repeatable.
		Random.seed = 0;
		HashSet<string> asked = new HashSet<string>();
		// Opens the gate up to 20 times until all four directions have been asked.
		for (int i = 1; i <= 20 && asked.Count < 4; i++)
		{
			string direction = OpenParentsDialog("GardenFarm");
			asked.Add(direction);
			Swipe(direction);
			// The number of store-link log entries must equal the round number, so each right
			// swipe opens the link exactly once.
			Assert.Equal(i, Output.Split("Open URL: market://details?id=com.company.gardenfarm").Length - 1);
			AssertButtonsBack();
		}
		Assert.Equal(4, asked.Count);
		// The store link never goes through the web view.
		Assert.DoesNotContain("WebView", Output);
	}

	[Theory]
	[InlineData("wrong swipe")]
	[InlineData("tap")]
	public void ParentsGateWrongSwipeOrTapClosesTheDialog(string gesture)
	{
		Load("StartScreen");
		string direction = OpenParentsDialog("ForParents");
		GameObject dialog = Find("ParentsDialog");
		// A tap or a swipe opposite to the asked direction must close the dialog without opening
		// anything.
		if (gesture == "tap") Type("click 100 400");
		else Swipe(direction, true);
		Assert.False(dialog.activeSelf);
		Assert.DoesNotContain("WebView", Output);
		AssertButtonsBack();
	}

	[Fact]
	public void SelectScreenHomeButtonGoesBackToTheTitleScreen()
	{
		Load("StartScreen");
		Type("click Play", "wait 1");
		// On the select screen the title characters' renderers are hidden; returning home shows
		// them again.
		Assert.False(GameManager.Instance.leftSpineCharacter.transform.Find("FaceAnimation").renderer.enabled);
		Assert.False(GameManager.Instance.rightSpineCharacter.transform.Find("BodyAnimation").renderer.enabled);
		Type("click HomeButton", "wait 0.1");
		Assert.Equal("StartScreen", Application.loadedLevelName);
		Assert.True(GameManager.Instance.leftSpineCharacter.transform.Find("FaceAnimation").renderer.enabled);
	}

	[Theory]
	[InlineData("CaucasianBoy", "Caucasian_Male", "Caucasian_Body")]
	[InlineData("CaucasianGirl", "Caucasian_Female", "Caucasian_Body")]
	[InlineData("AsianBoy", "Asian_Male", "Asian_Body")]
	[InlineData("AsianGirl", "Asian_Female", "Asian_Body")]
	[InlineData("AfricanBoy", "African_Male", "African_Body")]
	[InlineData("AfricanGirl", "African_Female", "African_Body")]
	public void ChoosingACharacterOpensTheMainScreenWithIt(string character, string face, string body)
	{
		MainScreenWith(character);
		Assert.Equal("MainScreen", Application.loadedLevelName);
		Assert.Equal(character, GameManager.Instance.SelectedCharacter.ToString());
		Assert.Equal(character, GameManager.Instance.spineCharacterClothes.character);
		// The face skin depends on ethnicity and gender, while the body skin depends only on
		// ethnicity.
		Assert.StartsWith("skin " + face + ":", Part("FaceAnimation").renderer.shows);
		Assert.StartsWith("skin " + body + ":", Part("BodyAnimation").renderer.shows);
		// Every character starts in the basic unisex top.
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
	}
}
