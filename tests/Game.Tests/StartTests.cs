using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingScreenLeadsToMainMenu()
	{
		Play aPlay = new Play();
		string aOut = aPlay.Do("wait 1");
		Assert.Contains("mode: Main", aOut);
		Assert.Equal(BFGameController.GameMode.Main, aPlay.Mode);
	}
}
