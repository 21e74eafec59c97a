using UnityEngine;

/// <summary>
/// Script that constraints an object's movement to planes defined by it's own axis.
///
/// This script will lock an object's movement to custom axises/orientations useful for RTS games and such.
/// To use, simply attach this script an object and set the lock settings.
/// Attach another script that will move the object around.
/// </summary>

public class CustomConstraintPlane : FlashReadyMonoBehaviour
{
	public enum SelectPlane
	{
		XZ,
		XY,
		YZ
	}

	/// <summary>
	/// Unit vector of the "Up" direction in world coordinates.
	/// This vector will NOT follow the object.
	/// </summary>
	public Vector3 yAxis = new Vector3(0, 1, 0);
	
	/// <summary>
	/// Unit vector (in world coordinates) in the "Forward" direction.
	/// This vector will NOT follow the object.
	/// 
	/// **THIS VECTOR MUST BE ORTHOGONAL TO THE yAxis VECTOR**
	/// </summary>
	public Vector3 forwardDir = new Vector3(1, 0, 0);
	
	/// <summary>
	/// zAxis and xAxis are derived from yAxis and forwardDir in CalculateNormals.
	/// </summary>
	private Vector3 zAxis;
	
	private Vector3 xAxis;
	
	/// <summary>
	/// Auto calculate this axis
	/// If set to true, this option will lock this object's movement along
	/// an axis that is parallel to the yAxis vector (in a right hand coordinate system)
	/// 
	/// ex: Start a new Unity project, check this option to true, create a cube, and move it up and down, forwards and backwards.
	/// </summary>
	public bool X;

	/// <summary>
	/// When set to true, this option will lock this object's movement along the 
	/// yAxis unit vector (forwards and backwards)
	/// 
	/// ex: Start a new Unity project, check this option to true, create a cube, and move it up and down, forwards and backwards.
	/// </summary>
	public bool Y;
	
	/// <summary>
	/// Auto calculate this axis
	/// If set to true, this option will lock this object's movement along a plane orthogonal to
	/// the y-Axis. (in a right hand coordinate system).
	/// 
	/// ex: Start a new Unity project, check this option to true, create a cube, and move it forwards and backwards.
	/// </summary>
	public bool Z;
	
	
	
	private bool zSet;
	
	private Plane XY;
	private Plane XZ;
	private Plane YZ;
	private Vector3 planeOrigin;
	private Vector3 myPosition;

	/// <summary>
	/// All three planes pass through the starting position.
	/// </summary>
	public override void InitializeComponent()
	{
		myPosition = transform.position;
		planeOrigin = myPosition;
		CalculateNormals();
		XZ = new Plane(yAxis.normalized, myPosition);
		XY = new Plane(zAxis.normalized, myPosition);
		YZ = new Plane(xAxis.normalized, myPosition);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Recomputed every frame so that changes made through SetConstraintNormals take effect.
		CalculateNormals();
		UpdatePlaneOrigins();
		
		transform.position = AlignVector(transform.position);
		myPosition = transform.position;
	}

	/// <summary>
	/// Both inputs are normalised. Parallel vectors would produce zero derived axes.
	/// </summary>
	public void SetConstraintNormals(Vector3 newYAxis, Vector3 newForwardDir)
	{
		yAxis = newYAxis.normalized;
		forwardDir = newForwardDir.normalized;
	}

	/// <summary>
	/// Unit normal of triangle a, b, c; collinear points give a zero vector.
	/// </summary>
	private Vector3 GetNormal(Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 side1 = b - a;
		Vector3 side2 = c - a;
		
		return Vector3.Cross(side1, side2).normalized;
	}
	/// <summary>
	/// Returns the vector after constraint
	/// </summary>
	/// <param name="position">The vector to be constrained</param>
	public Vector3 AlignVector (Vector3 position)
	{
		// X removes movement along xAxis, Y along yAxis, and Z along zAxis, each measured from
		// planeOrigin.
		if (this.X == true)
		{
			position = this.ProjectVectorOnPlane(YZ.normal, position);
		}
		if (this.Y == true)
		{
			position = this.ProjectVectorOnPlane(XZ.normal, position);
		}
		if (this.Z == true)
		{
			// Z captures its origin on the first enabled frame and drops it when turned off, so
			// re-enabling captures a new one.
			if (zSet == false)
			{
				zSet = true;
				planeOrigin = position;
			}			
			position = ProjectVectorOnPlane(XY.normal, position);
		} else if (zSet == true) { zSet = false; }


		return position;
		
	}
	public Vector3 ProjectVectorOnPlane(Vector3 normal, Vector3 vector)
	{
		// Removes the component along the normal relative to planeOrigin. With normal (0,1,0),
		// origin (0,2,0) and vector (3,5,1), the result is (3,2,1).
		return vector - Vector3.Dot(vector - planeOrigin, normal) * normal;
	}

    /// <summary>
    /// Required for changing a the direction a cube moves depending where the cube is located relative to camera.  
    /// Works best with orthogonal perspective.  
    /// Use this function for changing the plane that the cube moves on. 
    /// </summary>
	/// <param name="selectPlane">Select which plane you would like to use XZ, YZ or XY.</param>
    public Vector3 IntersectVectorWithPlane(Ray ray, SelectPlane selectPlane)
    {
        Plane plane = new Plane(Vector3.up, Vector3.zero); // Default plane
        switch (selectPlane)
        {
            case SelectPlane.XZ:
                plane = XZ;
                break;
            case SelectPlane.XY:
                plane = XY;
                break;
            case SelectPlane.YZ:
                plane = YZ;
                break;
        }
      
        // Raycast overwrites distance. A miss returns Vector3.zero, which looks the same as a hit
        // at the origin.
        float distance = 100;
        Vector3 output = Vector3.zero;
		if (plane.Raycast(ray, out distance))
        {
            output = ray.GetPoint(distance);
            Debug.DrawRay(ray.origin, ray.direction * distance, Color.green);
        }
        return output;
    }

	public Vector3 getZ(){
		return zAxis;
	}
	
	private void CalculateNormals()
	{
		// This gives zAxis = cross(yAxis, forwardDir) and xAxis = cross(yAxis, zAxis). The
		// defaults give z = (0,0,-1) and x = (-1,0,0).
		zAxis = GetNormal(myPosition, myPosition - yAxis, myPosition - forwardDir);
		xAxis = GetNormal(myPosition, myPosition - yAxis, myPosition - zAxis);
	}
	private void UpdatePlaneOrigins()
	{
		XZ.SetNormalAndPosition(yAxis.normalized, myPosition);
		XY.SetNormalAndPosition(zAxis.normalized, myPosition);
		YZ.SetNormalAndPosition(xAxis.normalized, myPosition);
	}
	
	
	/// <summary>
	/// Also recomputes the normals in the editor so the gizmos show the current axes.
	/// </summary>
	void OnDrawGizmos()
	{
		DrawDebugPlanes();
	}
	
	private void DrawDebugPlanes()
	{
		CalculateNormals();
		UpdatePlaneOrigins();
		Debug.DrawLine(transform.position, transform.position - XY.normal, Color.red);
		Debug.DrawLine(transform.position, transform.position - XZ.normal, Color.green);
		Debug.DrawLine(transform.position, transform.position - YZ.normal, Color.blue);
	}
}
