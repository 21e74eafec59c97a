/*
 * Spawns a race's vehicles at the track's starting positions and builds the rotating preview
 * models for the vehicle shop. LoadVehicles puts the player in a random slot and fills every other
 * slot with an AI car. It reads the speed and acceleration slots through CEICharacsCalculator, so
 * player and AI characteristic arrays are indexed the same way. Every car gets a material from the
 * same quality-dependent folder. LoadVehiclePreview does not touch the race path and only needs
 * this component's transform as a parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class TBVehicleLoader : CEIVehicleLoader
{
    /// <summary>
    /// Written to localScale as the last step of LoadVehiclePreview, replacing the instance's
    /// scale; 1.7 makes each axis 1.7.
    /// </summary>
    public float m_previewScale = 1.7f; //same for every vehicle

    public TBVehicleLoader()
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
        // Needs at least vehicles.Length entries, because slot i spawns at startingPositions[i].
        CEStartingPosition[] startingPositions = loadedTrack.m_startingPositions.GetStartingPositions();
        // AI car indices used so far in this race; the random picks below skip any index in this
        // list.
        List<int> opponents = new List<int>();
        int speedIdx = Singleton<CEICharacsCalculator>.Instance.GetSpeedIdx();
        int accIdx = Singleton<CEICharacsCalculator>.Instance.GetAccIdx();
        int difficulty = CEOptionsManager.GetDifficulty();
        // Scales the track's base AI acceleration up by 0.2% per track index and by the difficulty
        // coefficient. With track 10 and a base and difficulty coefficient of 1 this gives 1.02,
        // and 1.122 after the game-plus boost.
        float aiAccelerationCoef = trackManager.m_AIAccelerationCoef * (1f + Singleton<CESceneManager>.Instance.GetTrackIdx() * 0.002f) * Singleton<CEOptionsManager>.Instance.GetDifficultyAccCoef(difficulty);
        if (CEGameManager.IsInGamePlusMode())
        {
            aiAccelerationCoef *= 1.1f;
        }
        string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
        float difficultyMaxSpeedCoef = Singleton<CEOptionsManager>.Instance.GetDifficultyMaxSpeedCoef(difficulty);

        // Random.Range with ints excludes its upper bound, so the player takes a random slot from
        // 0 to Length-1 and every other slot is AI.
        int playerIndex = Mathf.Min(Random.Range(0, vehicles.Length), vehicles.Length);
        // Counts AI slots only, so levelInfo.opponents needs at least vehicles.Length-1 entries,
        // wherever the player lands.
        int opponnentsIndex = 0;

        for (int i = 0; i < vehicles.Length; i++)
        {
            //CUSTOM
            if (i == playerIndex)
            {
                //PLAYER CAR
                carInfo = gameManager.GetPlayerCarInfo(0);
                vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, true, i);

                player = vehicles[i];
                player.GetBehaviour().SetIsPlayer(true);

                int vehicleId = CEOptionsManager.GetSelectedVehicle();
                CEGameManager.BuyableVehicle buyableVehicle = gameManager.GetBuyableVehicle(vehicleId);
                player.SetTopSpeed(buyableVehicle.characteristics[speedIdx], buyableVehicle.characteristics[accIdx]);
                // The needle range is 20% above the scaled top speed; for example, a speed of 100
                // with a multiplicator of 1 shows up to 120.
                Singleton<CESpeedNeedle>.Instance.SetMaxDisplayedSpeed(buyableVehicle.characteristics[speedIdx] * 1.2f * trackManager.m_showedSpeedMultiplicator);
                CECollectible.InitVehicle(player.GetMainCollider());
                player.LoadMaterial(materialPath + buyableVehicle.materialsName[0]);
            }
            else //AI
            {
                // -1 means no fixed car, so one is picked at random. A fixed index is recorded for
                // later picks but is not itself checked against earlier ones.
                if (levelInfo.opponents[opponnentsIndex].opponentCarInfoIndex != -1)
                {
                    carInfo = gameManager.GetAICarInfo(levelInfo.opponents[opponnentsIndex].opponentCarInfoIndex);
                    vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
                    opponents.Add(levelInfo.opponents[opponnentsIndex].opponentCarInfoIndex);
                }
                else
                {
                    // Picks from 0 to count-1 and retries until the index is unused, so an unused
                    // index must remain or the loop never exits.
                    int aiRandIndex = Random.Range(0, Singleton<CEGameManager>.Instance.GetAICarCount());
                    while (opponents.Contains(aiRandIndex))
                    {
                        aiRandIndex = Random.Range(0, Singleton<CEGameManager>.Instance.GetAICarCount());
                    }
                    carInfo = gameManager.GetAICarInfo(aiRandIndex);
                    vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
                    opponents.Add(aiRandIndex);
                }
                
                // Without useMaxSpeed no top speed is set here. With it, the level's AI speed is
                // scaled by difficulty and the acceleration by the coefficient computed above.
                if (levelInfo.opponents[opponnentsIndex].useMaxSpeed)
                {
                    vehicles[i].SetTopSpeed(levelInfo.AICharacs[speedIdx] * difficultyMaxSpeedCoef, levelInfo.AICharacs[accIdx] * aiAccelerationCoef);
                }
                vehicles[i].LoadMaterial(materialPath + carInfo.materialsName[0]);

                //update index
                opponnentsIndex++;
            }
            // Runs for every slot after spawning, player included.
            vehicles[i].SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_BEGIN, false);
        }
    }

    public override void LoadVehiclePreview(CEGameManager.BuyableVehicle vehicle, float height, ref Transform vehiclePreview, float beginningAngle, int vehicleId)
    {
        GameObject previewPrefab = Resources.Load(Singleton<CEGameManager>.Instance.m_pathToVehiclesPreviewPrefab + "/" + vehicle.previewPrefabName) as GameObject;
        vehiclePreview = (Object.Instantiate(previewPrefab) as GameObject).transform;
        // Parenting before the local position and rotation are set makes height and beginningAngle
        // relative to this loader.
        vehiclePreview.parent = transform;
        vehiclePreview.localPosition = Vector3.up * height;
        vehiclePreview.localRotation = Quaternion.Euler(0f, beginningAngle, 0f);
        // An empty first material name keeps the prefab's material; otherwise the prefab must
        // carry a CEMaterialLoader.
        if (!string.IsNullOrEmpty(vehicle.materialsName[0]))
        {
            string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
            CEMaterialLoader materialLoader = vehiclePreview.GetComponent<CEMaterialLoader>();
            materialLoader.ApplyMaterialFromResources(materialPath + vehicle.materialsName[0]);
        }
        vehiclePreview.localScale = m_previewScale * Vector3.one;
    }

    public override void OnTrackLoaded(int trackId)
    {
    }
}
