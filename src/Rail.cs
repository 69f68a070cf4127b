/*
 * Abstract base for one rail inside a track segment: two world-space endpoints plus the owning
 * segment. Subclasses supply the length, the point lookup and a recalculation step that runs after
 * the endpoints move. In debug mode the constructor also creates two small sphere markers, yellow
 * for point1 and white for point2, and places them on the endpoints.
 */
using UnityEngine;

public abstract class Rail
{
    public Vector3 point1;
    public Vector3 point2;
    public GameObject debugObject1;
    public GameObject debugObject2;
    protected RailSegmentBehaviour _segment;
    public abstract void Recalc();
    public abstract float GetLength();
    public abstract Vector3 GetPointAtDistance(float distance, Vector3 basePoint);
    public Rail(Vector3 point1, Vector3 point2, RailSegmentBehaviour segment)
    {
        this.point1 = point1;
        this.point2 = point2;
        _segment = segment;

        if(GameManager.IsDebug())
        {
            debugObject1 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            debugObject1.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            debugObject1.GetComponent<Renderer>().material.color = Color.yellow;
            debugObject2 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            debugObject2.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            debugObject2.GetComponent<Renderer>().material.color = Color.white;
            UpdateDebugPrimitives();
        }
    }
    /// <summary>
    /// Callers guard this with GameManager.IsDebug(), because the spheres exist only when the
    /// constructor ran in debug mode.
    /// </summary>
    public void UpdateDebugPrimitives()
    {
        debugObject1.transform.position = point1;
        debugObject2.transform.position = point2;
    }
}
