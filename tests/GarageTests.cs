/*
 * Checks the garage: browsing the vehicles for sale, buying and selecting them, the refusals, and
 * the turbo item. Tests that need saved money, turbo or levels set them after a first Boot and
 * boot again so the game starts from them, then read the panel from what the show command returns.
 */
using UnityEngine;
using Xunit;

public class GarageTests : GameTest
{
  [Fact]
  public void TheGarageShowsTheVehiclesForSaleAndBackReturnsWhereItCameFrom()
  {
    Boot();
    Run("click Garage");
    Run("wait 0.6");
    Assert.Contains("panel Garage\n  Back\n  Next\n  Selected\n  Name: Roadster\n  Speed: 180\n  Acceleration: 1\n  preview: CarPreview1 Red\n", Run("show"));
    Run("click Next");
    Run("wait 0.1");
    Assert.Contains("  Back\n  Previous\n  Next\n  Buy: 3000\n  Name: Coupe\n  Speed: 200\n  Acceleration: 1.2\n  preview: CarPreview2 Red\n", Run("show"));
    // Stepping to another vehicle replaces its preview, so one material loader stays live; back on
    // Home none is left.
    Assert.Single(Live<CEMaterialLoader>());
    Run("click Back");
    Run("wait 0.6");
    Assert.Contains("panel Home\n", Run("show"));
    Assert.Empty(Live<CEMaterialLoader>());

    // A vehicle not for sale and not owned stays out of the garage.
    Singleton<CEGameManager>.Instance.GetBuyableVehicle(1).moneyToBuy = -1.0f;
    // Opened from LevelSelection this time, so Escape later returns there; with the Coupe out,
    // Next from the Roadster lands on the Racer.
    Run("click Play");
    Run("wait 0.6");
    Run("click Garage");
    Run("wait 0.6");
    Run("click Next");
    Assert.Contains("  Name: Racer\n", Run("show"));
    Run("key Escape");
    Run("wait 0.6");
    Assert.Contains("panel LevelSelection\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void BoughtVehiclesCanBeSelectedAndTheLastOneGoesToPlusMode()
  {
    Boot();
    // 13300 covers the Coupe at 3000 and the Racer at 10000, leaving the 300 checked after both
    // purchases.
    CEGameManager.SetMoney(13300.0f);
    CEGameManager.SetLevelLocked(2, false);
    CEGameManager.SetLastUnlockedLevel(2);
    Boot();
    Run("click Garage");
    Run("wait 0.6");
    Run("click Next");
    Run("click Buy");
    Assert.Contains("  Select\n  Name: Coupe\n", Run("show"));
    Run("click Select");
    Assert.Contains("  Selected\n  Name: Coupe\n", Run("show"));
    Assert.Equal(1, CEOptionsManager.GetSelectedVehicle());
    Run("click Next");
    Run("click Buy");
    Run("click Select");
    Assert.Contains("money: 300,", Run("show"));
    // With the last vehicle, the Racer, bought and selected, the game is in plus mode.
    Assert.True(CEGameManager.IsInGamePlusMode());

    Run("click Back");
    Run("wait 0.6");
    Run("click Play");
    Run("wait 0.6");
    Assert.Contains("  level 2: white [state 0] lock time - medals 0 0 0 plus 0\n", Run("show"));

    // the race is run with the selected vehicle: its needle ends 20% past the Racer's 230 km/h
    Run("click 1");
    Run("wait 1");
    Assert.Contains("speed needle: 0 of 276 km/h", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void VehiclesAreRefusedOutOfOrderOrWithoutTheMoney()
  {
    Boot();
    CEGameManager.SetMoney(10000.0f);
    Boot();
    Singleton<CEGameManager>.Instance.m_mustBuyVehiclesInOrder = true;
    Run("click Garage");
    Run("wait 0.6");
    Run("click Next");
    Run("click Next");
    // The money equals the Racer's 10000 price, yet it is refused because the Coupe before it is
    // not owned, and the money stays at 10000.
    Run("click Buy");
    Assert.Contains("  Buy: 10000\n  Name: Racer\n", Run("show"));
    Assert.Contains("money: 10000,", Run("show"));
    Assert.Contains("heard: Refused", Run("show"));

    Run("click Previous");
    Run("click Buy");
    Run("click Next");
    // Buying the Coupe left 10000 - 3000 = 7000, short of the Racer's 10000, so this buy is
    // refused too.
    Run("click Buy");
    string screen = Run("show");
    Assert.Contains("  Buy: 10000\n  Name: Racer\n", screen);
    Assert.Contains("money: 7000,", screen);
    Assert.Contains("heard: Refused", screen);
    Assert.True(CEOptionsManager.IsVehicleAvailable(1));
  }

  [Fact]
  public void TheTurboButtonOpensTheTurboItemWhichSellsUpToItsMaximum()
  {
    Boot();
    CEGameManager.SetTurboCnt(8);
    CEGameManager.SetMoney(150.0f);
    Boot();
    Run("click Turbo");
    Run("wait 0.6");
    Assert.Contains("  Buy: 100\n  Name: Turbo\n  Count: 8/10\n", Run("show"));
    // At 100 a turbo, 150 buys one: 8 becomes 9 and 50 is left, too little for the next.
    Run("click Buy");
    Assert.Contains("  Count: 9/10\nmoney: 50, turbo: 9/10\n", Run("show"));
    Run("click Buy");
    Assert.Contains("  Count: 9/10\nmoney: 50, turbo: 9/10\nheard: Refused", Run("show"));

    // Already in the garage, the turbo button goes straight to the turbo.
    CEGameManager.SetMoney(500.0f);
    Run("click Previous");
    Run("click Turbo");
    // From 9/10 the first buy reaches the maximum of 10 for 100 (500 to 400); the second is
    // refused at the maximum.
    Run("click Buy");
    Run("click Buy");
    Assert.Contains("  Name: Turbo\n  Count: 10/10\nmoney: 400, turbo: 10/10\nheard: Refused", Run("show"));
    AssertNoException();
  }
}
