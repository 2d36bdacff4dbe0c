// The rules and error paths the jobs rest on: item numbers to attachments, wardrobe refresh, clothes names, item holders,
// background and wardrobe cycles, the parents' swipe threshold, language fallback and the single GameManager.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static MainScreenTests;

/// <summary>
/// Each test loads a real scene and drives it through Type commands, so waits such as "wait 1" or
/// "wait 2.5" give animations and scene changes time to finish before the asserts run.
/// </summary>
public class RulesTests : GameTest
{
	/// <summary>
	/// Lists every lifted item as "slot=region" and sorts the list, so the assert compares contents
	/// without depending on the order in which the scene returns the holders.
	/// </summary>
	static string[] Lifted()
	{
		return Object.FindObjectsOfType<SpineItemHolder>().Select(h => h.slotName + "=" + h.imageRegion.Name).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void ItemNumbersOneToSixAreFemaleSevenToTwelveMaleAndBasicClothesPutBack()
	{
		MainScreenWith("AsianGirl");
		MainScreenManager screen = MainScreenManager.Instance;
		// The theme folder is the wardrobe type's name with any trailing '1' and '2' characters
		// removed; a type named "Clown2" would give "Clown", and "X12" would give "X".
		string theme = screen.currentTheme.Type.ToString().TrimEnd('1', '2');
		// Scroll the open box up, then drag upper_7 out: the male top 1 and its sleeves are lifted.
		Type("click Bottom", "wait 1", "down 595 330", "drag 595 700", "up", "down upper_7", "drag 450 400");
		// Only the male upper_1 region is lifted from item upper_7, since 7 - 6 = 1; its sleeves
		// come with it as two extra holders. The expected array is already in sorted order.
		Assert.Equal(new[] { "left_sleeve=" + theme + "/6.Sleeves MALE/sleeves_A_1", "right_sleeve=" + theme + "/6.Sleeves MALE/sleeves_A_1",
			"upper_clothes=" + theme + "/5.Upper body MALE/upper_1" }, Lifted());
		// After release and one second, the lifted top and sleeves are worn on the body.
		Type("up", "wait 1");
		Assert.Equal(theme + "/5.Upper body MALE/upper_1", Worn("BodyAnimation", "upper_clothes"));
		Assert.Equal(theme + "/6.Sleeves MALE/sleeves_A_1", Worn("BodyAnimation", "right_sleeve"));
		// Item numbers up to 6 keep their number in the FEMALE folder, so lower_6 stays lower_6.
		screen.ChangeItemAttachment("lower_6");
		Assert.Equal(theme + "/7.Lower FEMALE/lower_6", Worn("BodyAnimation", "lower_clothes"));
		// Footgear 12 maps to 12 - 6 = 6 in the MALE folder; the right shoe slot is checked.
		screen.ChangeItemAttachment("footgear_12");
		Assert.Equal(theme + "/8.Footgear MALE/footgear_6", Worn("BodyAnimation", "right_shoe"));
		screen.ChangeItemAttachment("basic clothes/upper_unisex");
		screen.ChangeItemAttachment("basic clothes/sleeves_right_unisex");
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
		Assert.Equal("basic clothes/sleeves_left_unisex", Worn("BodyAnimation", "right_sleeve"));
	}

	[Fact]
	public void WardrobeItemComesBackWhenAnotherTakesItsSlotOrTheSlotEmpties()
	{
		MainScreenWith("AsianGirl");
		ItemWardrobe[] items = MainScreenManager.Instance.currentTheme.GetComponentsInChildren<ItemWardrobe>();
		// Single throws unless exactly one wardrobe item shows each sprite, so this also requires
		// hat_1 and hat_2 to be unique in the theme.
		ItemWardrobe hat1 = items.Single(i => i.transform.Find("ItemSprite").GetComponent<tk2dSprite>().spriteName == "hat_1"),
			hat2 = items.Single(i => i.transform.Find("ItemSprite").GetComponent<tk2dSprite>().spriteName == "hat_2");
		// A worn item hides its wardrobe copy.
		Type("click Bottom", "wait 1", "click hat_1");
		Assert.False(hat1.ItemIsVisible());
		// hat_2 takes the head_gear slot, so hat_1 must reappear while hat_2 hides.
		Type("click hat_2");
		Assert.True(hat1.ItemIsVisible());
		Assert.False(hat2.ItemIsVisible());
		// Drag the hat off the character's head to the left.
		Type("down 446 600", "drag 150 600", "up", "wait 1");
		// Worn gives null for an empty slot; emptying the slot must also bring hat_2 back.
		Assert.Null(Worn("FaceAnimation", "head_gear"));
		Assert.True(hat2.ItemIsVisible());
	}

	[Fact]
	public void ClothesNameOfAnEmptySlotIsEmptyAndAMissingSlotIsLogged()
	{
		// Set before loading, since this test makes the game log an ERROR line on purpose.
		errorsExpected = true;
		MainScreenWith("AsianGirl");
		SpineCharacterClothes clothes = GameManager.Instance.spineCharacterClothes;
		Assert.Equal("basic clothes/upper_unisex", clothes.GetNameOfClothes(Part("BodyAnimation"), "upper_clothes"));
		// An empty but existing slot gives "<empty>" with nothing logged.
		Assert.Equal("<empty>", clothes.GetNameOfClothes(Part("FaceAnimation"), "head_gear"));
		Assert.DoesNotContain("ERROR:", Output);
		// "tail" is not a slot: the result is the same "<empty>", and only this case logs an
		// error.
		Assert.Equal("<empty>", clothes.GetNameOfClothes(Part("FaceAnimation"), "tail"));
		Assert.Contains("ERROR: Slot not found: tail", Output);
	}

	[Fact]
	public void ItemHolderIsRefusedForAnEmptySlotAndForASlotAlreadyLifted()
	{
		MainScreenWith("AsianGirl");
		SkeletonAnimation face = Part("FaceAnimation");
		// head_gear is empty at the start, so no holder is made.
		Assert.Null(SpineCharacterInteractions.CreateSpineItemHolder(face.transform, "head_gear", face));
		MainScreenManager.Instance.ChangeItemAttachment("hat_1");
		// Once hat_1 is worn, the first request creates a holder; the second for the same slot is
		// refused, and only one holder exists under the face.
		Assert.NotNull(SpineCharacterInteractions.CreateSpineItemHolder(face.transform, "head_gear", face));
		Assert.Null(SpineCharacterInteractions.CreateSpineItemHolder(face.transform, "head_gear", face));
		Assert.Single(face.GetComponentsInChildren<SpineItemHolder>());
	}

	[Fact]
	public void BackgroundsWrapAfterTheTwelfthAndWardrobesFromTheLastToTheFirst()
	{
		MainScreenWith("AsianGirl");
		SpineCharacterClothes clothes = GameManager.Instance.spineCharacterClothes;
		// Clicks until the background reads "Sports2", at most 12 times so the loop cannot run on;
		// the next click must wrap to the first clown background.
		for (int i = 0; i < 12 && clothes.backgroundThemeType + clothes.backgroundIndex != "Sports2"; i++) Type("click BackgroundButton", "wait 1");
		Type("click BackgroundButton", "wait 1");
		// Single also proves that the previous background was removed and not stacked.
		Assert.Equal("Clown_Background1(Clone)", Object.FindObjectsOfType<Background>().Single().name);
		MainScreenManager screen = MainScreenManager.Instance;
		// Advances until Wardrobes[5] is shown, with at most 6 clicks and 2.5 s for each change;
		// one more click must return to Wardrobes[0].
		for (int i = 0; i < 6 && screen.currentTheme.Type != Wardrobes[5]; i++) Type("click WardrobeButton", "wait 2.5");
		Type("click WardrobeButton", "wait 2.5");
		Assert.Equal(Wardrobes[0], screen.currentTheme.Type);
	}

	// Opens the store link's parents' gate and swipes two fingers the way it asks, over a distance in pixels.
	static void SwipeTheGate(float distance)
	{
		Type("click GardenFarm");
		string text = Find("BodyText").GetComponent<GUIText>().text;
		// The asked direction becomes a unit step: x is -1 or 1 and y is 1 for up or -1 for down,
		// with no match giving 0. With ">up<" and 166 the swipe runs from (400, 384) to (400,
		// 550).
		float x = text.Contains(">left<") ? -1 : text.Contains(">right<") ? 1 : 0, y = text.Contains(">up<") ? 1 : text.Contains(">down<") ? -1 : 0;
		Type("swipe 2 400 384 " + (400 + x * distance) + " " + (384 + y * distance));
	}

	[Fact]
	public void ParentsGateSwipeMustBeLongerThan150Pixels()
	{
		Load("StartScreen");
		Type("wait 0.1");
		// The pan is first recognised a tenth into the host's swipe, so it measures 0.9 of the distance: 149.4, then 151.2.
		SwipeTheGate(166);
		// The 149.4-pixel swipe does not open the link, and the GardenFarm button is enabled
		// again, so the gate has closed and can be opened a second time.
		Assert.DoesNotContain("Open URL", Output);
		Assert.True(Find("GardenFarm").collider.enabled);
		SwipeTheGate(168);
		// The 151.2-pixel swipe is past 150 and opens the store link.
		Assert.Contains("Open URL: market://details?id=com.company.gardenfarm", Output);
	}

	[Fact]
	public void UnknownLanguageFallsBackToEnglishAndUnknownKeyToItself()
	{
		// The resource path is pointed at a folder holding only English.txt, so loading French
		// finds no file of its own; the path and English texts are restored in finally for later
		// tests.
		string resources = Engine.ResourcesPath;
		Engine.ResourcesPath = Application.persistentDataPath;
		Directory.CreateDirectory(Path.Combine(Engine.ResourcesPath, "Languages"));
		File.WriteAllText(Path.Combine(Engine.ResourcesPath, "Languages", "English.txt"), "greeting=Hello\r\n");
		try
		{
			LanguageManager.LoadLanguageFile(SystemLanguage.French);
			Assert.Equal("Hello", LanguageManager.GetText("greeting"));
			// A key missing from the file comes back as the key itself.
			Assert.Equal("farewell", LanguageManager.GetText("farewell"));
		}
		finally
		{
			Engine.ResourcesPath = resources;
			LanguageManager.LoadLanguageFile(SystemLanguage.English);
		}
	}

	[Fact]
	public void GameManagerOfALaterSceneRemovesItselfAndTheFirstStays()
	{
		Load("StartScreen");
		// Going to the select screen must keep the same GameManager, and exactly one may exist
		// afterwards.
		GameManager first = GameManager.Instance;
		Type("click Play", "wait 1");
		Assert.Equal("SelectScreen", Application.loadedLevelName);
		Assert.Same(first, GameManager.Instance);
		Assert.Same(first, Object.FindObjectsOfType<GameManager>().Single());
	}
}
