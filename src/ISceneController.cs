/// <summary>
/// Gives the scene script of the loaded scene (null while none is loaded).
/// </summary>
public interface ISceneController
{
	BaseGameScene CurrentGameScene { get; }
}
