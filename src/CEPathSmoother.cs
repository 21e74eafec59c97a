/*
 * Bends a path in place by shifting node positions sideways in the horizontal plane, along
 * Cross(segment, Vector3.up). A node whose allowedDistance differs from m_straightAllowedDistance
 * is pushed by allowedDistance times m_allowedDistanceSmoothCoef when Utils.GetLeftCoef2D exceeds
 * half its outgoing segment length, and a straight node right after it follows to the same side.
 * Runs of straight nodes get a linear ramp of offsets, so they blend into the shifted node that
 * ends them or into the end of the path.
 */
using UnityEngine;

public class CEPathSmoother : MonoBehaviour 
{
	public enum PathSmoothType
	{
		NONE,
		TAKE_INNER_TURN
	}
	
	[SerializeField] private PathSmoothType m_pathSmooth = PathSmoothType.NONE;
	[SerializeField] private float m_straightAllowedDistance = 20;
	[SerializeField] private float m_allowedDistanceSmoothCoef = 1;
	
	public void SmoothPath(CEAstarNodeSimple[] road)
	{
		int checkPointStraight = -1;
		float lastLeftTurn = 0;
		// Each step reads road[i], road[i + 1] and road[i + 2], so the loop stops two short of the
		// end. With fewer than three nodes it never runs and nothing moves.
		int roadCount = road.Length - 2;
		
		for(int i = 0 ; i < roadCount ; ++i)
		{
			// This is exact float equality: only nodes whose allowedDistance was set to exactly
			// m_straightAllowedDistance count as straight.
			if (road[i].allowedDistance == m_straightAllowedDistance)
			{
				if (lastLeftTurn != 0)
				{
					Vector3 dir = Vector3.Cross(road[i + 1].position - road[i].position, Vector3.up).normalized;
					Vector3 offset = dir * road[i - 1].allowedDistance * m_allowedDistanceSmoothCoef;
					
					if(lastLeftTurn < 0)
						offset *= -1;
					
					road[i].position += offset;
					
					lastLeftTurn = 0;
				}
				
				if (checkPointStraight < 0)
				{
					checkPointStraight = i;
				}
				continue;
			}
			
			Vector3 straightLineVector = road[i + 1].position - road[i].position;
			float straightLineMagnitude = straightLineVector.magnitude;
			float leftCoef = Utils.GetLeftCoef2D(road[i].position, road[i + 1].position, road[i + 2].position);			
			// For example, a next segment of length 10 gives a threshold of 5. A leftCoef of -6
			// shifts the node to the flipped side, while 4 leaves it in place.
			bool isSmoothed = Mathf.Abs(leftCoef) > straightLineMagnitude * 0.5f;
			
			if(checkPointStraight >= 0)
			{
				// The run is ramped only when it holds at least two nodes after the checkpoint.
				// With checkpoint 2 and i = 6, the offset is divided by 3 and nodes 3, 4 and 5
				// move by one, two and three thirds, while node 2 stays fixed.
				if(i - 1 > checkPointStraight + 1 && isSmoothed)
				{
					Vector3 dir = road[i - 1].position - road[checkPointStraight].position;
					Vector3 dirNormFromStart = Vector3.Cross(dir,Vector3.up).normalized;
					Vector3 offset = dirNormFromStart * road[i].allowedDistance * m_allowedDistanceSmoothCoef;
					
					if(leftCoef < 0)
						offset *= -1;
					
					Vector3 newTargetPosition = road[i - 1].position + offset;
					
					Vector3 newDir = newTargetPosition - road[checkPointStraight].position;
					
					Vector3 projectedVector = Vector3.Dot(dirNormFromStart, newDir) * dirNormFromStart;
					
					projectedVector /= i - 1 - checkPointStraight;
					
					for(int j = checkPointStraight + 1 ; j < i ; ++ j)
					{
						road[j].position += projectedVector * (j - checkPointStraight);
					}
				}
				checkPointStraight = -1;
			}
			
			if (isSmoothed)
			{
				Vector3 dirNormFromStart = Vector3.Cross(straightLineVector, Vector3.up).normalized;
				Vector3 offset = dirNormFromStart * road[i].allowedDistance * m_allowedDistanceSmoothCoef;
				
				if (leftCoef < 0)
					offset *= -1;
				
				lastLeftTurn = Mathf.Sign(leftCoef);
				
				road[i].position += offset;
			}
			else
			{
				lastLeftTurn = 0;
			}
		}
		
		// A run still open after the loop is ramped against the line from checkPointStraight + 1
		// to startID - 1, using the gap along dirNorm between road[checkPointStraight] and that
		// line. Nodes j move by (startID - j + 1) shares; with checkpoint 2 and startID 6 that
		// gives 4/3, 3/3, 2/3 and 1/3 for nodes 3 to 6.
		if(checkPointStraight >= 0)
		{
			int startID = roadCount - 1;
			
			if(startID - 1 > checkPointStraight + 1)
			{					
				Vector3 newRefTargetPosition = road[startID - 1].position ;
				
				Vector3 dir = newRefTargetPosition - road[checkPointStraight + 1].position;
				
				Vector3 dirNorm = Vector3.Cross(dir,Vector3.up).normalized;
				
				Vector3 dirOddCheckPoint = road[startID - 1].position - road[checkPointStraight].position;
				
				float offset = Vector3.Dot(dirNorm, dirOddCheckPoint);
				
				if(offset != 0)
				{
					Vector3 offsetVector = offset * dirNorm;
					
					offsetVector /= startID - 1 - checkPointStraight;
					
					for(int j = checkPointStraight + 1 ; j < startID + 1 ; ++ j)
					{
						road[j].position -= offsetVector * (startID - j + 1);
					}
				}
			}
		}
	}
}
