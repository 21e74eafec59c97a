/*
 * Boots the game and checks that exactly one CEGameManager named GameManager exists. It must
 * remain that same object when scene 0 is loaded again and when scene 9 instantiates another
 * manager straight from the factory's m_gameManagerPath.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
  [Fact]
  public void TheFactoryCreatesOneGameManagerThatOutlivesLevelLoads()
  {
    Boot();
    CEGameManager gameManager = Assert.Single(Live<CEGameManager>());
    Assert.Equal("GameManager", gameManager.name);
    Assert.Contains("GameManager: CEGameManager", Run("show"));

    // Scene 0 again: its factory finds the manager and makes no other.
    Application.LoadLevel(0);
    Run("wait 0.1");
    Assert.Same(gameManager, Assert.Single(Live<CEGameManager>()));
  }

  [Fact]
  public void ASecondGameManagerMetInASceneIsDestroyed()
  {
    Boot();
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    EngineHost.RegisterScene(9, () => Object.Instantiate(Resources.Load(new GameObject("Factory").AddComponent<CEGameManagerFactory>().m_gameManagerPath)));
    Application.LoadLevel(9);
    Run("wait 0.1");
    Assert.Same(gameManager, Assert.Single(Live<CEGameManager>()));
  }
}
