using UnityEngine;

/// <summary>
/// Physics settings the vehicles share: the layers of the road and of the start trigger, and the
/// off-road grounds.
/// </summary>
public class CEVehiclePhysicsManager : Singleton<CEVehiclePhysicsManager>
{
  #region serialized data

  /// <summary>
  /// Layer of the road, which the vehicles' rays hit.
  /// </summary>
  [SerializeField]
  private int m_roadLayer;

  /// <summary>
  /// Layer of the start line's trigger.
  /// </summary>
  [SerializeField]
  private int m_startTriggerLayer;

  /// <summary>
  /// Number of wheels that must touch an off-road ground for its handicap to apply.
  /// </summary>
  [SerializeField]
  private int m_minimumWheelsToBeInField;

  /// <summary>
  /// The off-road grounds, each known by its physic material.
  /// </summary>
  [SerializeField]
  private FieldType[] m_fields;

  #endregion

  #region constants

  /// <summary>
  /// What the engine adds to the name of a collider's own copy of its physic material.
  /// </summary>
  private const string C_INSTANCE_SUFFIX = " (Instance)";

  #endregion

  #region properties

  /// <summary>
  /// Layer of the road.
  /// </summary>
  public int RoadLayer
  {
    get
    {
      return m_roadLayer;
    }
  }

  /// <summary>
  /// Layer of the start line's trigger.
  /// </summary>
  public int StartTriggerLayer
  {
    get
    {
      return m_startTriggerLayer;
    }
  }

  /// <summary>
  /// Number of wheels that must touch an off-road ground for its handicap to apply.
  /// </summary>
  public int MinimumWheelsToBeInField
  {
    get
    {
      return m_minimumWheelsToBeInField;
    }
  }

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// The off-road ground of that physic material, or null for the road. A collider's own copy of
  /// a material is known by the material's name.
  /// </summary>
  public FieldType GetFieldFromMaterial(PhysicMaterial material)
  {
    string materialName = material.name;
    while (materialName.EndsWith(C_INSTANCE_SUFFIX))
    {
      materialName = materialName.Substring(0, materialName.Length - C_INSTANCE_SUFFIX.Length);
    }

    foreach (FieldType field in m_fields)
    {
      if (field.material != null && field.material.name == materialName)
      {
        return field;
      }
    }

    return null;
  }

  #endregion
}
