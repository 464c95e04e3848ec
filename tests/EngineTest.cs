using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an unloaded world with PlayerPrefs and the data folder emptied. One data
// folder serves the whole run, since the first commit's static caches keep paths under it.
public abstract class EngineTest : IDisposable
{
	static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	protected EngineTest()
	{
		EngineHost.PersistentDataPath = DataPath;
		EngineHost.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		// The slot folder that GameSave made on first use and keeps the path of, as the device keeps it.
		Directory.CreateDirectory(Path.Combine(DataPath, "Save"));
		// AdsManager.Init fills these once per process; each test's GameCore runs it again.
		foreach (var f in typeof(Framework.Ads.Configuration).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
			if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
	}

	public void Dispose() { EngineHost.Reset(); }

	// Builds GameCore and registers the scenes as the example does, then loads the named one.
	protected static void Load(string scene)
	{
		Scenes.Register(Scenes.BuildGameCore());
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
	}

	protected static object Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (f != null) return f.GetValue(target);
		}
		throw new MissingFieldException(name);
	}
}
