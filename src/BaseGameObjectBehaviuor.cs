/*
 * Shared base for scene objects that can be dragged, rotated and dropped. StartDrag records the
 * start position, the screen depth and the cursor offset, and Drag reads them each frame.
 * Subclasses override Drop and PlaceOnDefaultPosition. Ids come from one static counter, so
 * UpdateNextId must run after ids are given with SetId and before GetId hands out new ones, or a
 * new id can repeat a loaded one.
 */
using UnityEngine;

public abstract class BaseGameObjectBehaviuor : MonoBehaviour
{
    protected int _id = -1;    

    protected Vector3 _screenPoint;
    protected Vector3 _offset;
    protected Vector3 _beforeDragPosition;

    public bool isDestoryed = false;
    
    private bool _isLocked = false;
    
    private static int _nextId = 0;

    public virtual void RotateCW()
    {
        transform.Rotate( new Vector3(0, 60f, 0), Space.World );
    }
    
    public virtual void RotateCCW()
    {
        transform.Rotate( new Vector3(0, -60f, 0), Space.World );
    }
    
    public virtual void Rotate( float angle )
    {
        transform.Rotate( new Vector3(0, angle, 0), Space.World );
    }

    public bool IsLocked
    {
        set { _isLocked = value; }
        get { return _isLocked; }
    }

    public virtual void StartDrag()
    {
        _beforeDragPosition = transform.position;
        _screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        _offset = gameObject.transform.position - 
                  Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z));
    }

    public virtual void Drag()
    {
        var curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z);
        var curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + _offset;
        // Y stays fixed, and the z change since the drag started is doubled: a start z of 2 with
        // the cursor mapped to z 3 gives z 4.
        transform.position = new Vector3(curPosition.x, transform.position.y, curPosition.z + (curPosition.z - _beforeDragPosition.z));
    }
    
    public virtual void Drop()
    {
        return;
    }

    public virtual void OnDestroy()
    {
        isDestoryed = true;
    }
    
    public virtual bool PlaceOnDefaultPosition()
    {
        return false;
    }

    public int GetId()
    {
        // Ids are given lazily on first request, counting up from 1.
        if( _id == -1)
        {
            _id = ++_nextId;
        }
        return _id;
    }
    
    public void SetId( int id )
    {
        _id = id;
    }
    
    public static void UpdateNextId()
    {
        // Starting at 0 ignores objects still at -1. The counter becomes the highest id present,
        // and GetId pre-increments it, so the next new id is one higher.
        int result = 0;

        var objects = FindObjectsOfType( typeof(BaseGameObjectBehaviuor) );
		foreach( BaseGameObjectBehaviuor b in objects)
        {
			if( b._id > result)
            {
				result = b._id;
			}
		}
        _nextId = result;
    }
}
