using UnityEngine;


/// <summary>
/// The same per-wheel state as CEWheel, but physics come from a SphereCollider instead of a
/// WheelCollider.
/// </summary>
public class CESimpleWheel
{
    public SphereCollider       simpleCollider;             // SphereCollider that is used to simulate the wheels physics 
    public Transform            wheelGraphicTransform;      // Transform of the graphical asset wheel (should be a child of the wheelGrapphicTransformParent)
    public Transform            wheelGraphicTransformParent;// Transform of a parent of the wheel grapphic that is updated according to wheelGraphicTransform when the colliders update (so it can update orientation in fixedupdate)
    public Transform            tireGraphicTransform;       // Transform of the tire
    public Transform            colliderTransform;          // Transform of the wheel collider
    public bool                 isDriveWheel;               // Is this wheel a drive wheel
    public bool                 isSteerWheel;               // Is this wheel a steer wheel
    public float                lastEmitDuration;           // duration since the smoke was emitted
    public int                  lastSkidmark = -1;          // Last panel of skidmarks this wheel emitted
    public int                  consecutiveSkidmarkRequest; // Number of skidmarks request of the emitting wheel emitted
    public ParticleSystem       skidmarkSmoke;              // particle system that simulate smokes created by wheels
    public Vector3              wheelVelocity = Vector3.zero;
    public Vector3              groundSpeed = Vector3.zero;
    public Vector3              lastGroundNormal;           // normal of surface on which the wheel is on
    public bool                 mustEmitSmoke;              // This wheel is slipping on surface

    /// <summary>
    /// Clears references when the object is finalized.
    /// </summary>
    ~CESimpleWheel()
    {
        simpleCollider = null;
        wheelGraphicTransform = null;
        wheelGraphicTransformParent = null;
        tireGraphicTransform = null;
        colliderTransform = null;
        skidmarkSmoke = null;
    }
}
