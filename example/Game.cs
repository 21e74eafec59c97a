using UnityEngine;

namespace Example
{
  /// <summary>
  /// Registers what the engine would load from the game's scenes and asset files, then starts the
  /// game at scene 0, as the player would.
  /// </summary>
  public static class Game
  {
    public const string C_DEFAULT_GAME = "car";

    public static void Boot(string game)
    {
      EngineHost.Reset();
      AdMob.Reset();
      Vehicles.Register();
      EngineHost.RegisterScene(0, StartScene.Create);
      EngineHost.RegisterScene((int)CESceneManager.Scenes.HOME, HomeScene.Create);
      // The race scene, the levels' sceneIdx.
      EngineHost.RegisterScene(2, RaceScene.Create);
      EngineHost.LoadLevel(0);
    }
  }
}
