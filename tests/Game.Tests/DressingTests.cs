// Jobs 7-11: the main screen starts, the wardrobe box opens, and the character is dressed and undressed by tap and drag.
using System.Linq;
using UnityEngine;
using Xunit;

public class DressingTests : GameTest
{
	/// <summary>
	/// Read fresh on every use, because the wardrobe button replaces the current theme.
	/// </summary>
	static Theme Current { get { return MainScreenManager.Instance.currentTheme; } }

	// The current wardrobe's theme as attachment folders name it, e.g. "Clown".
	static string ThemeName { get { string t = Current.Type.ToString(); return t.Substring(0, t.Length - 1); } }

	static SpineCharacterClothes Clothes { get { return GameManager.Instance.spineCharacterClothes; } }

	// The current wardrobe's shelf item showing a thumbnail.
	static ItemWardrobe Item(string name)
	{
		// Matches the sprite definition shown on the shelf, not the object name. Single throws if
		// no shelf item or more than one shows that sprite.
		return Current.GetComponentsInChildren<ItemWardrobe>().Single(i => i.transform.Find("ItemSprite").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == name);
	}

	// The screen point "X Y" on the character at a height in its own units (tap boxes: hat 7, neck 1.5, top 0).
	static string OnCharacter(float height)
	{
		// TransformPoint follows the character wherever it stands, so the point stays on it while
		// the open box shifts it to x -1.7.
		Vector3 p = Camera.main.WorldToScreenPoint(GameManager.Instance.leftSpineCharacter.transform.TransformPoint(new Vector3(0, height, 0)));
		// Rounded to whole pixels for the command text.
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}

	[Fact]
	public void MainScreenStartsWithWardrobesBackgroundAmbientSoundAndBasicClothes()
	{
		Load("StartScreen");
		Type("click Play", "wait 1");
		// Seeded so that the wardrobe the main screen picks at random is the second, Cowboy2 (background 2).
		Random.seed = 1;
		Type("click CaucasianBoy", "wait 1");
		Theme[] themes = Object.FindObjectsOfType<Theme>();
		// TrimEnd folds numbered variants together, e.g. "Cowboy2" to "Cowboy", so six distinct
		// themes are counted rather than wardrobe objects.
		Assert.Equal(6, themes.Select(t => t.Type.ToString().TrimEnd('1', '2')).Distinct().Count());
		Assert.Equal(Theme.ThemeType.Cowboy2, Current.Type);
		// Only the current wardrobe sits at the default position.
		Assert.Equal(new[] { Current }, themes.Where(t => t.transform.position == MainScreenManager.Instance.WardrobeDefaultPos));
		Assert.Equal("Cowboy_Background2(Clone)", Object.FindObjectsOfType<Background>().Single().name);
		Assert.Contains("Sound: COWBOYAMBIENCE_BG2", Output);
		// Worn gives null for an empty slot, while Clothes reports the same slot as "<empty>".
		Assert.Null(Worn("FaceAnimation", "head_gear"));
		Assert.Null(Worn("BodyAnimation", "left_shoe"));
		Assert.Equal("basic clothes/lower_unisex", Worn("BodyAnimation", "lower_clothes"));
		Assert.Equal("<empty>", Clothes.head_gear);
		Assert.Equal("basic clothes/upper_unisex", Clothes.upper_clothes);
	}

	[Fact]
	public void WardrobeBoxOpensAndCloses()
	{
		MainScreenWith("AsianBoy");
		Transform lid = Current.transform.Find("Top"), area = Current.transform.Find("ScrollArea"), content = area.Find("Content");
		Type("click Bottom", "wait 1");
		Assert.Contains("Sound: open_box", Output);
		Assert.Equal(7.23f, lid.localPosition.y, 2);
		Assert.Equal(0, content.localPosition.y, 2);
		Assert.True(area.collider.enabled);
		// Opening the box moves the character to x -1.7, and closing it brings it back to 0.
		Assert.Equal(-1.7f, GameManager.Instance.leftSpineCharacter.transform.position.x, 2);
		Type("click Bottom", "wait 1");
		Assert.Contains("Sound: close_box", Output);
		// The closed lid is checked as a band, not an exact height.
		Assert.InRange(lid.localPosition.y, -7.1f, -7.0f);
		Assert.Equal(-4.79f, content.localPosition.y, 2);
		Assert.False(area.collider.enabled);
		Assert.Equal(0, GameManager.Instance.leftSpineCharacter.transform.position.x, 2);
		// A third click shows that the box reopens and its scroll collider turns on again.
		Type("click Bottom", "wait 1");
		Assert.True(area.collider.enabled);
	}

	[Fact]
	public void DressByTap()
	{
		MainScreenWith("AfricanGirl");
		Type("click Bottom", "wait 1", "click hat_1");
		Assert.Equal(ThemeName + "/1.Headgear/hat_1", Worn("FaceAnimation", "head_gear"));
		// A worn piece is hidden on its shelf.
		Assert.False(Item("hat_1").ItemIsVisible());
		Assert.Equal(ThemeName + "/1.Headgear/hat_1", Clothes.head_gear);
	}

	[Fact]
	public void DressByDragFromTheWardrobeAndACancelledDrop()
	{
		MainScreenWith("CaucasianGirl");
		// Dragged left onto the character, then on to the right of it and dropped there.
		Type("click Bottom", "wait 1", "down neckacc_2", "drag " + OnCharacter(1.5f), "drag 900 338", "up", "wait 1");
		// The drop ended off the character, so nothing is worn, the item shows again and no holder
		// is left behind.
		Assert.Null(Worn("BodyAnimation", "neck_acc"));
		Assert.True(Item("neckacc_2").ItemIsVisible());
		Assert.Empty(Current.GetComponentsInChildren<SpineItemHolder>());
		// This drag ends on the character, so dropping there dresses it.
		Type("down neckacc_2", "drag " + OnCharacter(1.5f), "up", "wait 1");
		Assert.Equal(ThemeName + "/2.Neckacc/neckacc_2", Worn("BodyAnimation", "neck_acc"));
		Assert.Equal(ThemeName + "/2.Neckacc/neckacc_2", Clothes.neck_acc);
		Assert.False(Item("neckacc_2").ItemIsVisible());
	}

	// Opens the box, puts on hat_1 and, after scrolling the shelves up 200 pixels, upper_1.
	static void DressHatAndTop()
	{
		Type("click Bottom", "wait 1", "click hat_1", "down 595 400", "drag 595 600", "up", "click upper_1", "wait 1");
		Assert.NotNull(Worn("FaceAnimation", "head_gear"));
		// A "FEMALE" folder is expected, so callers must choose a girl.
		Assert.Equal(ThemeName + "/5.Upper body FEMALE/upper_1", Worn("BodyAnimation", "upper_clothes"));
	}

	[Fact]
	public void UndressByDragOffTheCharacter()
	{
		MainScreenWith("AsianGirl");
		DressHatAndTop();
		// Height 7 is inside the hat's tap box, and 900 600 is off the character.
		Type("down " + OnCharacter(7), "drag 900 600", "up", "wait 1");
		Assert.Null(Worn("FaceAnimation", "head_gear"));
		Assert.Equal("<empty>", Clothes.head_gear);
		Assert.True(Item("hat_1").ItemIsVisible());
		Type("down " + OnCharacter(0), "drag 900 340", "up", "wait 1");
		// Taking off a top puts the basic unisex top and sleeves back.
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
		Assert.Equal("basic clothes/sleeves_left_unisex", Worn("BodyAnimation", "left_sleeve"));
		Assert.Equal("basic clothes/upper_unisex", Clothes.upper_clothes);
	}

	[Fact]
	public void DropBackOnTheCharacterPutsThePieceBack()
	{
		MainScreenWith("AsianGirl");
		DressHatAndTop();
		string top = Worn("BodyAnimation", "upper_clothes");
		Spine.RegionAttachment hat = (Spine.RegionAttachment)Part("FaceAnimation").skeleton.FindSlot("head_gear").Attachment;
		Type("down " + OnCharacter(7));
		// While lifted, the worn hat is hidden by alpha 0 rather than removed.
		Assert.Equal(0, hat.A);
		Type("drag " + OnCharacter(6), "up", "wait 1");
		// Dropping it on the character restores alpha 1.
		Assert.Equal(1, hat.A);
		Type("down " + OnCharacter(0));
		// While the top is lifted, the body shows the basic top underneath.
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
		Type("drag " + OnCharacter(-1), "up", "wait 1");
		Assert.Equal(top, Worn("BodyAnimation", "upper_clothes"));
		// Sleeves follow the top, e.g. ".../5.Upper body FEMALE/upper_1" gives ".../6.Sleeves
		// FEMALE/sleeves_A_1".
		Assert.Equal(top.Replace("5.Upper body", "6.Sleeves").Replace("upper_", "sleeves_A_"), Worn("BodyAnimation", "right_sleeve"));
		// The same attachment object is put back, not a copy.
		Assert.Same(hat, Part("FaceAnimation").skeleton.FindSlot("head_gear").Attachment);
	}

	[Fact]
	public void BasicTopAndVerticalDragOnTheShelvesLiftNothing()
	{
		MainScreenWith("AfricanBoy");
		Transform content = Current.transform.Find("ScrollArea").Find("Content");
		// The basic top cannot be lifted, so no holder appears while dragging it.
		Type("click Bottom", "wait 1", "down " + OnCharacter(0), "drag 900 340");
		Assert.Empty(Object.FindObjectsOfType<SpineItemHolder>());
		Type("up", "wait 1");
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
		// A vertical drag that starts on an item scrolls the shelves instead of lifting the item.
		Type("down hat_2", "drag 595 760");
		Assert.Empty(Object.FindObjectsOfType<SpineItemHolder>());
		Type("up", "wait 1");
		Assert.True(content.localPosition.y > 1);
		Assert.True(Item("hat_2").ItemIsVisible());
		Assert.Null(Worn("FaceAnimation", "head_gear"));
	}
}
