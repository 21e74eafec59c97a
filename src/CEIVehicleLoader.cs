/*
 * Declares an abstract singleton whose subclasses place vehicles on a loaded track and build
 * vehicle previews; OnTrackLoaded does nothing unless overridden.
 */
using UnityEngine;

public abstract class CEIVehicleLoader : Singleton<CEIVehicleLoader>
{
  #region others

  public abstract void LoadVehicles(TGTrackContainer loadedTrack, CEVehicle[] vehicles, ref CEVehicle player, CEGameManager.LevelInfo levelInfo);

  public abstract void LoadVehiclePreview(CEGameManager.BuyableVehicle vehicle, float height, ref Transform vehiclePreview, float beginningAngle, int vehicleId);

  public virtual void OnTrackLoaded(int trackId)
  {

  }

  #endregion
}
