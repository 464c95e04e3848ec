using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// GameConfigs.LoadConfig on the shipped Configs/Config and on broken variants of it.
public class GameConfigsTests : EngineTest
{
	static readonly string ConfigFile = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Configs", "Config.json");

	static void WithConfig(string text, System.Action run)
	{
		string shipped = File.ReadAllText(ConfigFile);
		try
		{
			if (text == null) File.Delete(ConfigFile); else File.WriteAllText(ConfigFile, text);
			run();
		}
		finally { File.WriteAllText(ConfigFile, shipped); }
	}

	[Fact]
	public void ShippedConfigSetsTheFields()
	{
		GameConfigs.actionModeList.Clear();
		PlayerPrefs.SetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION, 1);
		GameConfigs.LoadConfig();

		Assert.True(GameConfigs.configLoaded);
		Assert.Equal("YOUR_GAME_KEY", GameConfigs.gameKey);
		Assert.Equal(65040, GameConfigs.hiScoreAddress);
		Assert.True(GameConfigs.isDecimal);
		Assert.True(GameConfigs.useDynamicStartButton);
		Assert.Equal(65024, GameConfigs.gameModeAddress);
		Assert.Equal(new List<int> { 2, 3 }, GameConfigs.actionModeList);
		Assert.Equal(100, GameConfigs.GameClientVersion);
		Assert.Equal(0, PlayerPrefs.GetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION));
	}

	[Fact]
	public void BrokenStartButtonGroupTurnsTheFeatureOff()
	{
		string text = File.ReadAllText(ConfigFile).Replace("\"2;3;\"", "\"2;x;\"");
		WithConfig(text, () => GameConfigs.LoadConfig());
		Assert.False(GameConfigs.useDynamicStartButton);
		Assert.Empty(GameConfigs.actionModeList);
	}

	[Fact]
	public void MissingOrNonObjectFileKeepsTheFields()
	{
		GameConfigs.gameKey = "kept";
		WithConfig(null, () => GameConfigs.LoadConfig());
		WithConfig("[1, 2]", () => GameConfigs.LoadConfig());
		Assert.Equal("kept", GameConfigs.gameKey);
		Assert.True(GameConfigs.configLoaded);
	}

	[Fact]
	public void MissingRequiredKeyThrowsAndLeavesConfigUnloaded()
	{
		GameConfigs.configLoaded = false;
		string text = File.ReadAllText(ConfigFile).Replace("\"iOS_AppId\"", "\"other\"");
		WithConfig(text, () => Assert.Throws<KeyNotFoundException>(() => GameConfigs.LoadConfig()));
		Assert.False(GameConfigs.configLoaded);
		Assert.Equal("YOUR_IOS_LEADERBOARD", GameConfigs.iOS_leaderboardName);
	}
}
