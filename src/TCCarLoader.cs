/*
 * Spawns a race's vehicles with the player always in the last starting slot and AI cars in all
 * earlier ones, then sets their speeds and materials; it also builds shop preview models. Each
 * slot index i is used for both startingPositions and levelInfo.opponents, so both need an entry
 * for every AI slot. Speed and acceleration come from the fixed characteristic slots given by
 * CEICharacsCalculator.
 */
using UnityEngine;
using System.Collections.Generic;

public class TCCarLoader : CEIVehicleLoader
{
    public TCCarLoader()
    {
    }

    public override void InitializeComponent()
    {
    }

    public override void LoadVehicles(TGTrackContainer loadedTrack, CEVehicle[] vehicles, ref CEVehicle player, CEGameManager.LevelInfo levelInfo)
    {
        CEGameManager.VehicleInfo carInfo = null;
        CEGameManager gameManager = Singleton<CEGameManager>.Instance;
        CETrackManager trackManager = Singleton<CETrackManager>.Instance;
        CEStartingPosition[] startingPositions = loadedTrack.m_startingPositions.GetStartingPositions();
        // AI car indices already used; a random pick retries while its index is in this list.
        List<int> opponents = new List<int>();
        int speedIdx = Singleton<CEICharacsCalculator>.Instance.GetSpeedIdx();
        int accIdx = Singleton<CEICharacsCalculator>.Instance.GetAccIdx();
        string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
        
        for (int i = 0; i < vehicles.Length; i++)
        {
            //CUSTOM
            if (i == vehicles.Length - 1)
            {
                //PLAYER CAR
                carInfo = gameManager.GetPlayerCarInfo(0);
                vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, true, i);

                player = vehicles[i];

                int vehicleId = CEOptionsManager.GetSelectedVehicle();
                CEGameManager.BuyableVehicle buyableVehicle = gameManager.GetBuyableVehicle(vehicleId);
                player.SetTopSpeed(buyableVehicle.characteristics[speedIdx], buyableVehicle.characteristics[accIdx]);
                // The needle range is 20% above the scaled top speed; for example, 50 * 1.2 * 2
                // gives 120.
                Singleton<CESpeedNeedle>.Instance.SetMaxDisplayedSpeed(buyableVehicle.characteristics[speedIdx] * 1.2f * trackManager.m_showedSpeedMultiplicator);

                player.GetBehaviour().SetIsPlayer(true);
                CECollectible.InitVehicle(player.GetMainCollider());
                player.LoadMaterial(materialPath + buyableVehicle.materialsName[0]);
            }
            else //AI
            {
                // -1 asks for a random car. A fixed index is added to the list so that later
                // random picks avoid it.
                if (levelInfo.opponents[i].opponentCarInfoIndex != -1)
                {
                    carInfo = gameManager.GetAICarInfo(levelInfo.opponents[i].opponentCarInfoIndex);
                    vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
                    opponents.Add(levelInfo.opponents[i].opponentCarInfoIndex);
                }
                else
                {
                    // Picks from 0 to count-1 and retries until unused, so an unused index must
                    // remain or the loop never exits.
                    int aiRandIndex = Random.Range(0, Singleton<CEGameManager>.Instance.GetAICarCount());
                    while (opponents.Contains(aiRandIndex))
                    {
                        aiRandIndex = Random.Range(0, Singleton<CEGameManager>.Instance.GetAICarCount());
                    }
                    carInfo = gameManager.GetAICarInfo(aiRandIndex);
                    vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
                    opponents.Add(aiRandIndex);
                }
                // Only opponents marked useMaxSpeed get a top speed here: the level's AI speed
                // unscaled, and its acceleration times the track's AI coefficient.
                if (levelInfo.opponents[i].useMaxSpeed)
                {
                    vehicles[i].SetTopSpeed(levelInfo.AICharacs[speedIdx], levelInfo.AICharacs[accIdx] * trackManager.m_AIAccelerationCoef);
                }
                vehicles[i].LoadMaterial(materialPath + carInfo.materialsName[0]);
            }
            // Every car, player included, is put into the race-start driving state once it has
            // been spawned.
            vehicles[i].SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_BEGIN, false);
        }
    }

    public override void LoadVehiclePreview(CEGameManager.BuyableVehicle vehicle, float height, ref Transform vehiclePreview, float beginningAngle, int vehicleId)
    {
        GameObject previewPrefab = Resources.Load(Singleton<CEGameManager>.Instance.m_pathToVehiclesPreviewPrefab + "/" + vehicle.previewPrefabName) as GameObject;
        vehiclePreview = (Object.Instantiate(previewPrefab) as GameObject).transform;
        // Parented to this loader, so height and beginningAngle act as local offsets from it.
        vehiclePreview.parent = transform;
        vehiclePreview.localPosition = Vector3.up * height;
        vehiclePreview.localRotation = Quaternion.Euler(0f, beginningAngle, 0f);
        // The material is swapped only when the first name is non-empty, and this needs a
        // CEMaterialLoader on the prefab.
        if (!string.IsNullOrEmpty(vehicle.materialsName[0]))
        {
            vehiclePreview.GetComponent<CEMaterialLoader>().ApplyMaterialFromResources(Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/" + vehicle.materialsName[0]);
        }
    }
}
