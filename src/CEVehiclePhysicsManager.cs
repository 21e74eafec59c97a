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
  /// The off-road ground of that physic material, or null for the road.
  /// </summary>
  public FieldType GetFieldFromMaterial(PhysicMaterial material)
  {
    throw new System.NotImplementedException("step 4");
  }

  #endregion
}
