using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void ChoosingACharacterOpensTheMainScreen()
	{
		MainScreenWith("AsianGirl");
		Assert.Equal("MainScreen", UnityEngine.Application.loadedLevelName);
		Assert.Equal("basic clothes/upper_unisex", Worn("BodyAnimation", "upper_clothes"));
	}
}
