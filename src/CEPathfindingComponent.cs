/*
 * Steers an object along a fixed-size buffer of path nodes that a static pathfinding manager
 * refills in place from a given node. InitCommonData must run first to set the shared manager and
 * distance table. InitializeComponent allocates the buffer, and StartPathfindingFromClosestNode
 * fills it before Update does anything. Each Update moves past reached nodes, picks a lookahead
 * offset from speed and upcoming turns, and requests a new path before that offset nears the
 * buffer's end. The getters read nodes relative to the current index and offset.
 */
using UnityEngine;

public class CEPathfindingComponent : FlashReadyMonoBehaviour
{
    public const int C_MIN_OFFSET_NEW_PATH = 2;

    static CEIPathfindingManager s_pathfindingManager;
    /// <summary>
    /// Indexed by a node's pathfindingNodeID; during the lookahead each entry is added to the road
    /// length.
    /// </summary>
    static float[] s_distancesBetweenNodes;

    [SerializeField]
    LayerMask m_obstaclesLayers;

    [SerializeField]
    int m_maxRoadLength = 10;

    public float m_anticipationTime = 2;
    public float m_anticipationCumulatedAngleCoef = 0.1f;
    public float m_maxAnticipationAngleCoef = 1.2f;
	public int m_minAnticipationOffset = C_MIN_OFFSET_NEW_PATH;

    /// <summary>
    /// Number of nodes ahead of m_currentRoadNodeIdx where the steering target lies; Update never
    /// sets it below m_minAnticipationOffset.
    /// </summary>
    int m_targetNodeOffset;
    bool m_pathfindingStarted;

    [SerializeField]
    int m_nodeOffsetBeforeNewPath = C_MIN_OFFSET_NEW_PATH;

    CEAstarNodeSimple[] m_road;
    Transform m_transform;
    int m_currentRoadNodeIdx = 0;
    Rigidbody m_rigidbody;

    [System.NonSerialized]
    public float m_currentCumulatedAngle;

    /// <summary>
    /// Makes the lookahead run on the next Update even when no node was passed; it is set whenever
    /// the buffer is refilled.
    /// </summary>
    bool m_recheckTargetNextTime;

    [SerializeField]
    CEPathSmoother m_pathSmoother;

    #region Init
    public override void InitializeComponent()
    {
        m_transform = transform;
        m_rigidbody = rigidbody;
        m_road = new CEAstarNodeSimple[m_maxRoadLength];
        m_anticipationTime *= m_anticipationTime;
        m_nodeOffsetBeforeNewPath = Mathf.Max(m_nodeOffsetBeforeNewPath, C_MIN_OFFSET_NEW_PATH);
    }

    void OnDestroy()
    {
        for (int i = 0; i < m_road.Length; i++)
        {
            m_road[i] = null;
        }
        m_road = null;

        m_transform = null;
        m_rigidbody = null;

        m_pathSmoother = null;
    }

    public static void InitCommonData(float[] distancesBetweenNodes, CEIPathfindingManager pathfindingManager)
    {
        s_distancesBetweenNodes = distancesBetweenNodes;
        s_pathfindingManager = pathfindingManager;
    }
    #endregion

    public void StartPathfindingFromClosestNode()
    {
        int previousNodeID = -1;
        if (m_road != null && m_road[m_currentRoadNodeIdx] != null)
        {
            previousNodeID = m_road[m_currentRoadNodeIdx].pathfindingNodeID;
        }

        CEIPathfindingNode closestNode = s_pathfindingManager.GetClosestNode(m_transform.position, m_obstaclesLayers, previousNodeID);
        m_targetNodeOffset = m_minAnticipationOffset;

        s_pathfindingManager.RequestPathSimple(closestNode.id, m_road);
        if (m_pathSmoother != null)
        {
            m_pathSmoother.SmoothPath(m_road);
        }
        m_currentRoadNodeIdx = 0;
        m_pathfindingStarted = true;
    }

    void Update()
    {
        if (!m_pathfindingStarted)
        {
            return;
        }
        
        Vector3 currentTargetPosition = m_road[m_currentRoadNodeIdx].position;
        Vector3 direction = m_transform.position - currentTargetPosition;

        Vector3 previousNodePosition = Vector3.zero;
        if (m_currentRoadNodeIdx != 0)
        {
            previousNodePosition = m_road[m_currentRoadNodeIdx - 1].position;
        }

        Vector3 nextNodePosition = Vector3.zero;
        if (m_currentRoadNodeIdx + 1 < m_road.Length)
        {
            nextNodePosition = m_road[m_currentRoadNodeIdx + 1].position;
        }
        else
        {
            //We reached the end of the road, making a new path
            s_pathfindingManager.RequestPathSimple(m_road[m_currentRoadNodeIdx].pathfindingNodeID, m_road);

            if (m_pathSmoother != null)
            {
                m_pathSmoother.SmoothPath(m_road);
            }

            // The refill started at the node held at the current index, so index 0 continues from
            // where the object was.
            m_currentRoadNodeIdx = 0;

            m_recheckTargetNextTime = true;
        }

        // A non-negative dot product means the object is at or past the current node along the
        // segment toward the next one: node (0,0,0), next (10,0,0) and object (1,0,0) give 10, so
        // the index advances.
        float dp = Vector3.Dot(direction, nextNodePosition - currentTargetPosition);
        bool skippedOneNode = false;

        if (dp >= 0)
        {
            ++m_currentRoadNodeIdx;
            skippedOneNode = true;
        }

        if (skippedOneNode || m_recheckTargetNextTime)
        {
            if (m_recheckTargetNextTime)
            {
                m_recheckTargetNextTime = false;
            }

            float roadLength = 0;

            float sqrSpeed = m_rigidbody.velocity.sqrMagnitude;

            m_currentCumulatedAngle = 0;
            bool foundOffset = false;

            // Below a squared speed of 10 the target stays at the minimum offset; above it, node
            // distances are summed until the squared travel time exceeds the squared anticipation
            // time.
            if (sqrSpeed > 10)
            {
                //Compute the lookahead
                for (int i = m_currentRoadNodeIdx; i < m_road.Length - 1; i++)
                {
                    currentTargetPosition = m_road[i].position;
                    nextNodePosition = m_road[i + 1].position;
                    roadLength += s_distancesBetweenNodes[m_road[i].pathfindingNodeID];

                    if (i > m_currentRoadNodeIdx + 1)
                    {
                        previousNodePosition = m_road[i - 1].position;
                        m_currentCumulatedAngle += Vector3.Angle(nextNodePosition - currentTargetPosition, currentTargetPosition - previousNodePosition);
                    }

                    float anticipationCoef = 1;
                    // The turn-based widening applies only above a squared speed of 100 and is
                    // clamped to [1, m_maxAnticipationAngleCoef].
                    if (sqrSpeed > 100)
                    {
                        anticipationCoef += m_currentCumulatedAngle * m_anticipationCumulatedAngleCoef;
                    }
                    anticipationCoef = Mathf.Clamp(anticipationCoef, 1f, m_maxAnticipationAngleCoef);

                    // With m_anticipationTime 2 (stored as 4), speed 5 and coefficient 1, the loop
                    // breaks once roadLength passes 10, since 10*10/25 = 4.
                    if (roadLength * roadLength / sqrSpeed > m_anticipationTime * anticipationCoef)
                    {
                        m_targetNodeOffset = Mathf.Max(i - m_currentRoadNodeIdx - 1, m_minAnticipationOffset);
                        foundOffset = true;
                        break;
                    }
                    //Recheck target position if we are about to reach the end of the road. Case when we turn around and accelerate
                    if (i == m_road.Length - m_nodeOffsetBeforeNewPath)
                    {
                        m_targetNodeOffset = Mathf.Max(i - m_currentRoadNodeIdx - 1, m_minAnticipationOffset);
                        foundOffset = true;
                        // Unlike the branch above, this one does not break, so a later node that
                        // passes the time test can still replace the offset.
                        m_recheckTargetNextTime = true;
                    }
                }

                if (!foundOffset)
                {
                    // When no node qualifies, the offset shrinks by one per pass instead of
                    // jumping straight to the minimum.
                    m_targetNodeOffset = Mathf.Max(m_minAnticipationOffset, m_targetNodeOffset - 1);
                }
            }
            else
            {
                m_targetNodeOffset = m_minAnticipationOffset;
            }
        }
        
        // Refills before the target plus margin gets close to the buffer end: length 10, index 4,
        // offset 2 and margin 2 give 8 >= 8, so a new path starts from the current node.
        if (m_currentRoadNodeIdx + m_targetNodeOffset + m_nodeOffsetBeforeNewPath >= m_road.Length - m_targetNodeOffset)
        {
            s_pathfindingManager.RequestPathSimple(m_road[m_currentRoadNodeIdx].pathfindingNodeID, m_road);
            if (m_pathSmoother != null)
            {
                m_pathSmoother.SmoothPath(m_road);
            }
            m_currentRoadNodeIdx = 0;
            m_recheckTargetNextTime = true;
        }
    }

    public Vector3 GetCurrentTargetPosition()
    {
        return m_road[m_currentRoadNodeIdx + m_targetNodeOffset].position;
    }

    public Vector3 GetWaypointPosition(int offsetFromCurrent)
    {
        return m_road[m_currentRoadNodeIdx + offsetFromCurrent].position;
    }

    public Vector3 GetSecondNextTargetPosition()
    {
        // The index is not checked here; Update's refill condition is what keeps headroom past the
        // target.
        return m_road[m_currentRoadNodeIdx + m_targetNodeOffset + 2].position;
    }

    public Vector3 GetNextTargetPosition(int targetOffset)
    {
        return m_road[m_currentRoadNodeIdx + m_targetNodeOffset + targetOffset].position;
    }

    public float GetCurrentWaypointAllowedDistance()
    {
        return m_road[m_currentRoadNodeIdx].allowedDistance;
    }

    public float GetWaypointAllowedDistance(int targetOffset)
    {
        int offset = m_currentRoadNodeIdx + m_targetNodeOffset + targetOffset;
        // Indices outside 1..Length-1, including 0, return float.MaxValue instead of a node's
        // value.
        if (offset > 0 && offset < m_road.Length)
        {
            return m_road[m_currentRoadNodeIdx + m_targetNodeOffset + targetOffset].allowedDistance;
        }
        else
        {
            return float.MaxValue;
        }
    }
}
