using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The garage of the home scene: the garage panel's controls, the vehicle loader that shows the
  /// previews (with the characteristics' order), one preview prefab per vehicle for sale and their
  /// skins for each quality level; and what `show` prints of the garage.
  /// </summary>
  public static class GarageScene
  {
    public const string C_PANEL_NAME = "Garage";

    /// <summary>
    /// Puts the garage's controls on the panel. CEGaragePanel sits on the panel manager's object,
    /// outside the hidden panel: the menu's turbo button reaches it before the garage is first
    /// shown, and the scripts of an inactive object cannot be found.
    /// </summary>
    public static UIPanel Panel(UIPanel panel)
    {
      RegisterPreviews();
      Transform t = panel.transform;
      Build.Add<CEGaragePanel>(t.parent.gameObject,
        "m_backButton", Build.Button("Back", t),
        "m_previousButton", Build.Button("Previous", t),
        "m_nextButton", Build.Button("Next", t),
        "m_buyButton", Build.Button("Buy", t),
        "m_selectButton", Build.Button("Select", t),
        "m_selectedIcon", Build.Button("Selected", t),
        "m_nameText", Text("Name", t),
        "m_speedText", Text("Speed", t),
        "m_accelerationText", Text("Acceleration", t),
        "m_itemCountText", Text("Count", t));
      return panel;
    }

    /// <summary>
    /// The object the previews stand on: the game's vehicle loader and characteristics order.
    /// </summary>
    public static void Loader()
    {
      GameObject loader = Build.Object("GaragePreview");
      loader.transform.position = new Vector3(0.0f, 0.0f, 10.0f);
      Game.Loader(loader);
    }

    /// <summary>
    /// The garage's visible texts ("  NAME: text") and the preview shown ("  preview: PREFAB
    /// MATERIAL[, pilot PILOT in MATERIAL]"); empty for another panel.
    /// </summary>
    public static string Show(UIPanelBase top)
    {
      if (top.name != C_PANEL_NAME)
      {
        return string.Empty;
      }

      StringBuilder text = new StringBuilder();
      foreach (SpriteText spriteText in top.GetComponentsInChildren<SpriteText>())
      {
        if (!spriteText.IsHidden())
        {
          text.Append("  ").Append(spriteText.name).Append(": ").Append(spriteText.Text).AppendLine();
        }
      }
      Transform preview = (Transform)EngineHost.GetField(Singleton<CEGaragePanel>.Instance, "m_vehiclePreview");
      if (preview != null)
      {
        text.Append("  preview: ").Append(preview.name.Replace("(Clone)", string.Empty)).Append(' ').Append(Skin(preview.GetComponent<CEMaterialLoader>()));
        CEPilot pilot = preview.GetComponentInChildren<CEPilot>();
        if (pilot != null)
        {
          text.Append(", pilot ").Append(pilot.name.Replace("(Clone)", string.Empty)).Append(" in ").Append(Skin(pilot.m_materialLoader));
        }
        text.AppendLine();
      }
      return text.ToString();
    }

    /// <summary>
    /// The name of the material the loader has put on its first renderer, or blank.
    /// </summary>
    public static string Skin(CEMaterialLoader materialLoader)
    {
      Material material = materialLoader.m_renderers[0].sharedMaterial;
      return material == null ? "blank" : material.name;
    }

    /// <summary>
    /// Registers, where missing, the preview prefab of each vehicle for sale under the game
    /// manager's m_pathToVehiclesPreviewPrefab, and its skins.
    /// </summary>
    static void RegisterPreviews()
    {
      CEGameManager gameManager = Singleton<CEGameManager>.Instance;
      for (int i = 0; i < gameManager.GetBuyableVehicleCnt(); i++)
      {
        CEGameManager.BuyableVehicle vehicle = gameManager.GetBuyableVehicle(i);
        string path = gameManager.m_pathToVehiclesPreviewPrefab + "/" + vehicle.previewPrefabName;
        if (Resources.Load(path) == null)
        {
          EngineHost.RegisterResource(path, PreviewPrefab(vehicle.previewPrefabName));
        }
        RaceScene.RegisterMaterials(vehicle.materialsName);
      }
    }

    /// <summary>
    /// A preview: a blank model, skinned by its material loader.
    /// </summary>
    static GameObject PreviewPrefab(string name)
    {
      GameObject prefab = EngineHost.CreatePrefab(name);
      Renderer model = Build.Add<MeshRenderer>(Build.Object("Model", prefab.transform));
      Build.Add<CEMaterialLoader>(prefab, "m_renderers", new[] { model });
      return prefab;
    }

    static SpriteText Text(string name, Transform parent)
    {
      return Build.Add<SpriteText>(Build.Object(name, parent));
    }
  }
}
