/*
 * Spawns every race vehicle with a pilot model attached, builds the rotating preview of one
 * buyable vehicle, and swaps a shared background texture per world. LoadVehicles walks each
 * starting slot once: one random slot gets the player's car and the others get opponents, read in
 * order from the level's opponent list. Each car then enters its race-begin driving state. Pilot
 * prefabs come from the shared additional-data singleton, which must be a TFVehiclesAddtionalData
 * or the first pilot lookup throws. Vehicle and pilot materials load from a folder chosen by the
 * current quality setting.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFVehicleLoader : CEIVehicleLoader {
	
	/// <summary>
	/// Subfolders placed between the quality folder and the material name when building pilot and
	/// vehicle material paths.
	/// </summary>
	public string m_pilotPath = "Pilots/";
	public string m_vehiclePath = "Formula/";
	/// <summary>
	/// Pilot placement, in local space of the vehicle part it is parented to.
	/// </summary>
	public Vector3 m_pilotPosition;
	public Vector3 m_pilotRotation;
	/// <summary>
	/// Material whose main texture and offset OnTrackLoaded replaces; both arrays below are indexed
	/// by world.
	/// </summary>
	public Material m_materialToChange;
	public string[] m_textureNamePerWorld;
	public Vector2[] m_offsetPerWorld;
	
	/// <summary>
	/// Uniform scale of the whole preview, pilot included as a child.
	/// </summary>
	public float m_previewScale = 1.7f;
	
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
		// Acceleration rises by 0.2% per track index and scales with the difficulty coefficient:
		// base 1, track index 10 and difficulty coefficient 1 give 1.02, and game-plus mode lifts
		// that to 1.122.
		float aiAccelerationCoef = trackManager.m_AIAccelerationCoef * (1f + Singleton<CESceneManager>.Instance.GetTrackIdx() * .002f) * Singleton<CEOptionsManager>.Instance.GetDifficultyAccCoef(difficulty);
		if(CEGameManager.IsInGamePlusMode())
			aiAccelerationCoef *= 1.1f;
		// The shared materials path plus the quality setting and a slash; a subfolder and a
		// material name are appended later.
		string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
		
		TFVehiclesAddtionalData vehiclesData = Singleton<CEIVehiclesAdditionalData>.Instance as TFVehiclesAddtionalData;
		float difficultyMaxSpeedCoef = Singleton<CEOptionsManager>.Instance.GetDifficultyMaxSpeedCoef(difficulty);
		GameObject pilotInstance = null;
		CEPilot pilot = null;
		Transform pilotTransform = null;
		// Integer Random.Range excludes its upper bound, so the player slot is always 0 to
		// vehicles.Length - 1 and Mathf.Min leaves it unchanged.
		int playerIndex = Mathf.Min(Random.Range(0, vehicles.Length), vehicles.Length);
		// Counts opponents only, so the opponent list is read without gaps: with four vehicles and
		// the player in slot 1, slots 0, 2 and 3 use opponents 0, 1 and 2.
		int aiIndex = 0;
		for(int i = 0; i < vehicles.Length; i++)
		{
			if(i == playerIndex) {
				carInfo = gameManager.GetPlayerCarInfo(0);
				// Each vehicle spawns on the starting position with its own index, so the track
				// needs at least vehicles.Length positions.
				vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, true, i);
				player = vehicles[i];
				player.GetBehaviour().SetIsPlayer(true);
				int vehicleId = CEOptionsManager.GetSelectedVehicle();
				CEGameManager.BuyableVehicle vehicle = gameManager.GetBuyableVehicle(vehicleId);
				player.SetTopSpeed(vehicle.characteristics[speedIdx], vehicle.characteristics[accIdx]);
				
				// The needle reaches 20% above top speed, times the track's display multiplier: a
				// speed characteristic of 100 with multiplier 1 gives 120.
				Singleton<CESpeedNeedle>.Instance.SetMaxDisplayedSpeed(vehicle.characteristics[speedIdx] * 1.2f * trackManager.m_showedSpeedMultiplicator);
					
				// Only the last buyable vehicle gets the special pilot prefab.
				if(vehicleId == Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1)
					pilotInstance = Instantiate(vehiclesData.m_lastPilotPrefab) as GameObject;
				else
					pilotInstance = Instantiate(vehiclesData.m_pilotPrefab) as GameObject;
				pilot = pilotInstance.GetComponent<CEPilot>();
				pilotTransform = pilotInstance.transform;
				// Parenting first makes the rotation and position below relative to the car's
				// renderers.
				pilotTransform.parent = player.GetBehaviour().GetRenderersParent();
				pilotTransform.localEulerAngles = m_pilotRotation;
				pilotTransform.localPosition = m_pilotPosition;

				// Only the player's collider is registered with the collectibles.
				CECollectible.InitVehicle(player.GetMainCollider());
				// materialsName[0] is the vehicle material and materialsName[1] the pilot
				// material.
				player.LoadMaterial(materialPath + m_vehiclePath + vehicle.materialsName[0]);
				pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + vehicle.materialsName[1]);
			} else {
				//Pick a random AI
				if(levelInfo.opponents[aiIndex].opponentCarInfoIndex != -1)
				{
					carInfo = gameManager.GetAICarInfo(levelInfo.opponents[aiIndex].opponentCarInfoIndex);
					vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
					// Fixed picks are recorded too, so later random picks never repeat them.
					aiIndexes.Add(levelInfo.opponents[aiIndex].opponentCarInfoIndex);
				}
				else
				{
					// The integer Range excludes its upper bound, the AI car count.
					int aiRandIndex = UnityEngine.Random.Range (0, Singleton<CEGameManager>.Instance.GetAICarCount());
					// Redraws until an index not used by earlier opponents comes up; if every
					// index is already taken this loop never ends.
					while (aiIndexes.Contains(aiRandIndex))
						aiRandIndex = UnityEngine.Random.Range (0, Singleton<CEGameManager>.Instance.GetAICarCount());
					carInfo = gameManager.GetAICarInfo(aiRandIndex);
					vehicles[i] = trackManager.SpawnVehicle(trackManager.m_vehicleResourcesPath + carInfo.prefabName, startingPositions[i].transform, false, i);
					aiIndexes.Add(aiRandIndex);
				}
				
				pilotInstance = Instantiate(vehiclesData.m_pilotPrefab) as GameObject;
				pilot = pilotInstance.GetComponent<CEPilot>();
				pilotTransform = pilotInstance.transform;
				pilotTransform.parent = vehicles[i].GetBehaviour().GetRenderersParent();
				pilotTransform.localEulerAngles = m_pilotRotation;
				pilotTransform.localPosition = m_pilotPosition;
				
				// Only opponents flagged useMaxSpeed get the level's AI speed and acceleration,
				// scaled by difficulty; others get no SetTopSpeed call here.
				if(levelInfo.opponents[aiIndex].useMaxSpeed)
					vehicles[i].SetTopSpeed(levelInfo.AICharacs[speedIdx] * difficultyMaxSpeedCoef, levelInfo.AICharacs[accIdx] * aiAccelerationCoef);
				
				vehicles[i].LoadMaterial(materialPath + m_vehiclePath + carInfo.materialsName[0]);
				pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + carInfo.materialsName[1]);
				aiIndex++;
			}
			// Runs for the player and every opponent once setup is done.
			vehicles[i].SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_BEGIN, false);
		}
	}
	
	public override void LoadVehiclePreview(CEGameManager.BuyableVehicle vehicle, float height, ref Transform vehiclePreview, float beginningAngle, int vehicleId)
	{
		// Loads the preview prefab by name from Resources, places it under this loader raised by
		// height, turned about the vertical axis by beginningAngle degrees.
		GameObject go = Resources.Load(Singleton<CEGameManager>.Instance.m_pathToVehiclesPreviewPrefab + "/" + vehicle.previewPrefabName) as GameObject;
		vehiclePreview = (Instantiate(go) as GameObject).transform;
		vehiclePreview.parent = transform;
		vehiclePreview.localPosition = Vector3.up * height;
		vehiclePreview.localRotation = Quaternion.Euler(0f, beginningAngle, 0f);
		
		TFVehiclesAddtionalData vehiclesData = Singleton<CEIVehiclesAdditionalData>.Instance as TFVehiclesAddtionalData;
		GameObject pilotInstance = null;
		// Same pilot choice as in a race: the last buyable vehicle gets the special prefab.
		if(vehicleId == Singleton<CEGameManager>.Instance.GetBuyableVehicleCnt() - 1)
			pilotInstance = Instantiate(vehiclesData.m_lastPilotPrefab) as GameObject;
		else
			pilotInstance = Instantiate(vehiclesData.m_pilotPrefab) as GameObject;
		CEPilot pilot = pilotInstance.GetComponent<CEPilot>();
		Transform pilotTransform = pilotInstance.transform;
		// The pilot hangs under the preview's first child, so the prefab needs at least one child.
		pilotTransform.parent = vehiclePreview.GetChild(0);
		pilotTransform.localEulerAngles = m_pilotRotation;
		pilotTransform.localPosition = m_pilotPosition;
		
		// An empty vehicle material name skips both vehicle and pilot materials, leaving the
		// prefabs' own.
		if(!string.IsNullOrEmpty(vehicle.materialsName[0])) 
		{
			string materialPath = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/";
			CEMaterialLoader vehicleMaterialLoader = vehiclePreview.GetComponent<CEMaterialLoader>();
			vehicleMaterialLoader.ApplyMaterialFromResources(materialPath + m_vehiclePath + vehicle.materialsName[0]);
			pilot.m_materialLoader.ApplyMaterialFromResources(materialPath + m_pilotPath + vehicle.materialsName[1]);
		}
		
		// The default 1.7 makes the preview and its pilot 70% larger.
		vehiclePreview.localScale = m_previewScale * Vector3.one;
	}
	
	public override void OnTrackLoaded (int trackId)
	{
		// Twelve tracks per world, ids from 1: tracks 1 to 12 give world 0 and track 13 gives
		// world 1.
		int world_index = (trackId - 1) / 12;
		Texture2D backgroundTexture = Resources.Load<Texture2D>(m_textureNamePerWorld[world_index]);
		// If no texture loads, the material keeps its texture and offset.
		if(backgroundTexture != null) 
		{
			m_materialToChange.mainTexture = backgroundTexture;			
			m_materialToChange.mainTextureOffset = m_offsetPerWorld[world_index];
		}
	}
}
