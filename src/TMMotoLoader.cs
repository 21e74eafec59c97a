/*
 * Spawns every race vehicle with a male or female pilot model and builds the rotating preview of
 * one buyable vehicle. LoadVehicles fills each starting slot, always putting the player in the
 * last one and opponents in the rest, then sets each vehicle to its race-begin driving state.
 * Pilot gender comes from TMVehiclesAddtionalData, looked up by buyable vehicle id for the player
 * and by AI car index for opponents. Each pilot's animator is handed to the vehicle's behaviour,
 * which must be a CEMotoBehaviourRaycast. Materials load from a folder chosen by the current
 * quality setting.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMMotoLoader : CEIVehicleLoader {
	
	/// <summary>
	/// Prefixes joined to the material name as given; this code adds no separator between them.
	/// </summary>
	public string m_pilotPath = "Pilots";
	public string m_motoPath = "Moto";
	
	/// <summary>
	/// Pilot placement, in local space of the renderers parent it is attached to.
	/// </summary>
	public Vector3 m_pilotPosition;
	public Vector3 m_pilotRotation;
	
	public override void InitializeComponent()
	{}
	
	public override void LoadVehicles(TGTrackContainer loadedTrack, CEVehicle[] vehicles, ref CEVehicle player, CEGameManager.LevelInfo levelInfo)
	{
		CEGameManager.VehicleInfo carInfo = null;
		
		CEGameManager gameManager = Singleton<CEGameManager>.Instance;
		CETrackManager trackManager = Singleton<CETrackManager>.Instance;
		
		CEStartingPosition[] startingPositions = loadedTrack.m_startingPositions.GetStartingPositions();
		List<int> aiIndexes = new List<int>();
		int speedIdx = Singleton<CEICharacsCalculator>.Instance.GetSpeedIdx();
		int accIdx = Singleton<CEICharacsCalculator>.Instance.GetAccIdx();
		int difficulty = CEOptionsManager.GetDifficulty();
		
		// Rises by 0.2% per track index, times the difficulty coefficient; game-plus mode adds a
		// further 10%.
		float aiAccelerationCoef = trackManager.m_AIAccelerationCoef * (1f + Singleton<CESceneManager>.Instance.GetTrackIdx() * .002f) * Singleton<CEOptionsManager>.Instance.GetDifficultyAccCoef(difficulty);
		if(CEGameManager.IsInGamePlusMode())
			aiAccelerationCoef *= 1.1f;
		string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
		
		TMVehiclesAddtionalData vehiclesData = Singleton<CEIVehiclesAdditionalData>.Instance as TMVehiclesAddtionalData;
		float difficultyMaxSpeedCoef = Singleton<CEOptionsManager>.Instance.GetDifficultyMaxSpeedCoef(difficulty);
		GameObject pilotInstance = null;
		CEPilot pilot = null;
		Transform pilotTransform = null;
		for(int i = 0; i < vehicles.Length; i++)
		{
			// Opponents therefore occupy slots 0 to vehicles.Length - 2.
			if(i == vehicles.Length - 1) //The player has the biggest index
			{
				carInfo = gameManager.GetPlayerCarInfo(0);
				// Spawns on the starting position with the same index, so the track needs at least
				// vehicles.Length positions.
				vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, true, i);
				player = vehicles[i];
				player.GetBehaviour().SetIsPlayer(true);
				int vehicleId = CEOptionsManager.GetSelectedVehicle();
				CEGameManager.BuyableVehicle vehicle = gameManager.GetBuyableVehicle(vehicleId);
				player.SetTopSpeed(vehicle.characteristics[speedIdx], vehicle.characteristics[accIdx]);
				
				// A speed characteristic of 100 with multiplier 1 lets the needle reach 120.
				Singleton<CESpeedNeedle>.Instance.SetMaxDisplayedSpeed(vehicle.characteristics[speedIdx] * 1.2f * trackManager.m_showedSpeedMultiplicator);
					
				// false selects the playable-pilot table, indexed by the buyable vehicle id.
				bool isMale = vehiclesData.IsPilotMale(vehicleId, false);
				if(isMale)
					pilotInstance = Instantiate(vehiclesData.m_malePrefab) as GameObject;
				else
					pilotInstance = Instantiate(vehiclesData.m_femalePrefab) as GameObject;
				pilot = pilotInstance.GetComponent<CEPilot>();
				pilotTransform = pilotInstance.transform;
				// The as-cast yields null for any other behaviour type, and these calls then
				// throw.
				pilotTransform.parent = (player.GetBehaviour() as CEMotoBehaviourRaycast).GetRenderersParent();
				pilotTransform.localEulerAngles = m_pilotRotation;
				pilotTransform.localPosition = m_pilotPosition;
				(player.GetBehaviour() as CEMotoBehaviourRaycast).SetPilotAnimator(pilot.m_animator);
				
				// Only the player's collider is registered with the collectibles.
				CECollectible.InitVehicle(player.GetMainCollider());
				// materialsName[0] is the vehicle material and materialsName[1] the pilot
				// material.
				player.LoadMaterial(materialPath + m_motoPath + vehicle.materialsName[0]);
				pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + vehicle.materialsName[1]);
			} else {
				// Stays false, giving the female prefab, unless a table lookup below returns true.
				bool isMale = false;
				//Pick a random AI
				if(levelInfo.opponents[i].opponentCarInfoIndex != -1)
				{
					// Opponent entries are indexed by the vehicle slot i, so the level needs at
					// least vehicles.Length - 1 of them.
					carInfo = gameManager.GetAICarInfo(levelInfo.opponents[i].opponentCarInfoIndex);
					vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
					// Fixed picks are recorded so later random picks never repeat them.
					aiIndexes.Add(levelInfo.opponents[i].opponentCarInfoIndex);
					// true reads the opponent table, using the same AI car index that chose the
					// prefab.
					isMale = vehiclesData.IsPilotMale(levelInfo.opponents[i].opponentCarInfoIndex, true);
				}
				else
				{
					// The loop never ends once every AI car index is taken.
					int aiRandIndex = UnityEngine.Random.Range (0, Singleton<CEGameManager>.Instance.GetAICarCount());
					while (aiIndexes.Contains(aiRandIndex))
						aiRandIndex = UnityEngine.Random.Range (0, Singleton<CEGameManager>.Instance.GetAICarCount());
					carInfo = gameManager.GetAICarInfo(aiRandIndex);
					vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
					aiIndexes.Add(aiRandIndex);
					isMale = vehiclesData.IsPilotMale(aiRandIndex, true);
				}
				
				if(isMale)
					pilotInstance = Instantiate(vehiclesData.m_malePrefab) as GameObject;
				else
					pilotInstance = Instantiate(vehiclesData.m_femalePrefab) as GameObject;
				pilot = pilotInstance.GetComponent<CEPilot>();
				pilotTransform = pilotInstance.transform;
				pilotTransform.parent = (vehicles[i].GetBehaviour() as CEMotoBehaviourRaycast).GetRenderersParent();
				pilotTransform.localEulerAngles = m_pilotRotation;
				pilotTransform.localPosition = m_pilotPosition;
				// Only opponents flagged useMaxSpeed get the level's AI speed and acceleration
				// from this code.
				if(levelInfo.opponents[i].useMaxSpeed)
					vehicles[i].SetTopSpeed(levelInfo.AICharacs[speedIdx] * difficultyMaxSpeedCoef, levelInfo.AICharacs[accIdx] * aiAccelerationCoef);
				(vehicles[i].GetBehaviour() as CEMotoBehaviourRaycast).SetPilotAnimator(pilot.m_animator);
				
				vehicles[i].LoadMaterial(materialPath + m_motoPath + carInfo.materialsName[0]);
				pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + carInfo.materialsName[1]);
			}
			// Runs for the player and every opponent once setup is done.
			vehicles[i].SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_BEGIN, false);
		}
	}
	
	public override void LoadVehiclePreview(CEGameManager.BuyableVehicle vehicle, float height, ref Transform vehiclePreview, float beginningAngle, int vehicleId)
	{
		// Places the loaded preview under this loader, raised by height and turned by
		// beginningAngle degrees about the vertical axis.
		GameObject go = Resources.Load(Singleton<CEGameManager>.Instance.m_pathToVehiclesPreviewPrefab + "/" + vehicle.previewPrefabName) as GameObject;
		vehiclePreview = (Instantiate(go) as GameObject).transform;
		vehiclePreview.parent = transform;
		vehiclePreview.localPosition = Vector3.up * height;
		vehiclePreview.localRotation = Quaternion.Euler(0f, beginningAngle, 0f);
		
		TMVehiclesAddtionalData vehiclesData = Singleton<CEIVehiclesAdditionalData>.Instance as TMVehiclesAddtionalData;
		// The preview always uses the playable-pilot table.
		bool isMale = vehiclesData.IsPilotMale(vehicleId, false);
		GameObject pilotInstance = null;
		if(isMale)
			pilotInstance = Instantiate(vehiclesData.m_malePrefab) as GameObject;
		else
			pilotInstance = Instantiate(vehiclesData.m_femalePrefab) as GameObject;
		CEPilot pilot = pilotInstance.GetComponent<CEPilot>();
		Transform pilotTransform = pilotInstance.transform;
		// The pilot hangs under the preview's first child, so the prefab needs at least one child.
		pilotTransform.parent = vehiclePreview.GetChild(0);
		pilotTransform.localEulerAngles = m_pilotRotation;
		pilotTransform.localPosition = m_pilotPosition;
		
		// An empty vehicle material name skips both vehicle and pilot materials.
		if(!string.IsNullOrEmpty(vehicle.materialsName[0])) 
		{
			string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
			CEMaterialLoader vehicleMaterialLoader = vehiclePreview.GetComponent<CEMaterialLoader>();
			vehicleMaterialLoader.ApplyMaterialFromResources(materialPath + m_motoPath + vehicle.materialsName[0]);
			pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + vehicle.materialsName[1]);
		}
	}
}
