/*
 * Holds the rails of one hex track cell and keeps them in step with the cell's transform.
 * CreateRails builds one to three rails by rotating endpoints about the cell centre, and the last
 * rail created becomes the active one. Switch cycles the active rail while no car occupies the
 * segment. Rotation, drag-and-drop and UpdateRails move rail endpoints in world space and call
 * Recalc on each rail. In play mode, switch segments get a cross marker that Update shows while a
 * car is on the segment, hiding the direction arrows, and hides again once the car leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class RailSegmentBehaviour : SingleCellObjectBehaviour
{
    /// <summary>
    /// Rails in creation order; Switch steps through them by index and wraps back to the first.
    /// </summary>
    private IList<Rail> _rails = new List<Rail>();
    /// <summary>
    /// Set to the most recently created rail by CreateRails, and changed afterwards only by Switch.
    /// </summary>
    private Rail _activeRail;
    private RailSegmenType _type;
    private GameObject _cross;
    /// <summary>
    /// Remembers whether the cross is shown, so Update only toggles the cross and arrows when car
    /// occupancy changes.
    /// </summary>
    private bool _crossShowing;

    public new void Start()
    {
        // A thin flat box collider, 1.2 units across, centred on the cell.
        var collider = gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(1.2f, 0.1f, 1.2f);
        collider.center = new Vector3(0, 0, 0);

        // block for existing, not editor play mode
        if (GameManager.GetState().CurrentGameMode != GameMode.EditorMode)
        {
            gameObject.isStatic = true;
        }

        if (GameManager.GetState().CurrentGameMode == GameMode.PlayMode)
        {
            // This reads _type, so the cross only appears if CreateRails has already run when
            // Start executes.
            if (_type == RailSegmenType.InnerSwitch || _type == RailSegmenType.OuterSwitch || _type == RailSegmenType.ThreeSwitches)
            {
                _cross = (GameObject)Instantiate(Resources.Load("Prefabs/switch_cross"));
                // The cross starts parked away from the segment until a car arrives.
                HideCross();
            }
        }
    }
    public Rail GetActiveRail()
    {
        return _activeRail;
    }
    public int GetActiveRailIndex()
    {
        // Returns -1 when the active rail is not in the list.
        return _rails.IndexOf(_activeRail);
    }
    public void CreateRails(RailSegmenType type)
    {
        // Rails are appended without clearing _rails, so every call adds rails on top of any
        // existing ones.
        _type = type;

        if (type == RailSegmenType.Straight)
        {
            CreateStraightRail();
        }
        else if (type == RailSegmenType.Curved)
        {
            CreateCurvedRail();
        }
        else if (type == RailSegmenType.InnerSwitch)
        {
            CreateStraightRail();
            CreateCurvedRail();
        }
        else if (type == RailSegmenType.OuterSwitch)
        {
            CreateStraightRail();
            CreateCurvedRail();
            // 60 * 2π / 360 is 60° in radians (about 1.047); the curve is turned a further 60°
            // about the cell centre.
            RotateRail(_rails[1], 60 * 2 * Mathf.PI / 360); // tweak
        }
        else if (type == RailSegmenType.ThreeSwitches)
        {
            CreateCurvedRail();
            CreateCurvedRail();
            CreateCurvedRail();

            // 120° in radians; the three curves end up turned by 0°, +120° and -120° about the
            // centre.
            RotateRail(_rails[1], 60 * 2 * 2 * Mathf.PI / 360); // tweak
            RotateRail(_rails[2], -60 * 2 * 2 * Mathf.PI / 360);
        }
        UpdateArrowsRotation();
    }
    public RailSegmenType GetSegmentType()
    {
        return _type;
    }
    public override void RotateCW()
    {
        base.RotateCW();
        // -60° in radians; rail angles use the opposite sign to the rotate direction.
        RotateSegment(-60 * 2 * Mathf.PI / 360);
    }
    public override void RotateCCW()
    {
        base.RotateCCW();
        RotateSegment(60 * 2 * Mathf.PI / 360);
    }
    public override void Rotate(float angle)
    {
        base.Rotate(angle);
        // Degrees become negated radians, for example 90 becomes -π/2, matching the sign RotateCW
        // uses.
        RotateSegment(-angle * Mathf.PI / 180);
    }
    public override void Drop()
    {
        base.Drop();
        // base.Drop either snaps to a free cell or restores _beforeDragPosition; shifting by the
        // difference moves every endpoint with the cell. Example: moving from (2,0,3) to (4,0,3)
        // takes (1.5,0.1,3) to (3.5,0.1,3). A rejected drop leaves the position equal to the old
        // one, so nothing moves.
        UpdateRails(_beforeDragPosition);
    }
    public void UpdateRails()
    {
        // With the origin as the previous position, the whole current position is added to each
        // endpoint, so this fits endpoints still measured from the world origin.
        UpdateRails(new Vector3(0, 0, 0));
    }
    public void UpdateRails(Vector3 previousPosition)
    {
        foreach (var rail in _rails)
        {
            // Keeps each endpoint's offset from the old centre, including the height difference.
            rail.point1 = transform.position + (rail.point1 - previousPosition);
            rail.point2 = transform.position + (rail.point2 - previousPosition);
            rail.Recalc();
            if (GameManager.IsDebug())
            {
                rail.UpdateDebugPrimitives();
            }
        }
    }
    public override void OnDestroy()
    {
        // The debug spheres and the cross are created as separate scene objects, so they are
        // destroyed here explicitly.
        if (GameManager.IsDebug())
        {
            foreach (var rail in _rails)
            {
                Destroy(rail.debugObject1);
                Destroy(rail.debugObject2);
            }
        }
        if (_cross != null)
        {
            Destroy(_cross);
        }
    }

    // Life-time

    void Update()
    {
        // Only play-mode switch segments have a cross, so every other segment does nothing here.
        if (_cross == null)
        {
            return;
        }
        if (HasCar())
        {
            if (!_crossShowing)
            {
                ShowCross();
                HideArrows();
                _crossShowing = true;
                return;
            }
        }
        else
        {
            if (_crossShowing)
            {
                HideCross();
                ShowArrows();
                _crossShowing = false;
            }
        }
    }
    // Privates

    private void HideCross()
    {
        // Parks the cross at a fixed far position instead of deactivating it.
        _cross.transform.position = new Vector3(100, 0, 100);
    }
    private void ShowCross()
    {
        // Places the cross 0.15 units above the segment centre.
        _cross.transform.position = new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z);
    }
    public bool HasCar()
    {
        return GetCar() != null;
    }
    /// <summary>
    /// Returns the first car whose front or back point lies on this segment. Cars whose front point
    /// is null are skipped.
    /// </summary>
    private CarBehaviour GetCar()
    {
        foreach(var car in LevelManager.GetCars())
        {
            if(car.GetFrontPoint() != null)
            {
                if(car.GetFrontPoint().segment == this || car.GetBackPoint().segment == this)
                {
                    return car;
                }
            }
        }
        return null;
    }
    public bool Switch()
    {
        // An occupied segment cannot switch; the blocking car blinks and the method returns false.
        var car = GetCar();
        if (car == null)
        {
            int index = _rails.IndexOf(_activeRail);
            // Wraps around the list: with three rails, index 2 goes back to 0.
            if (index == _rails.Count - 1)
            {
                _activeRail = _rails[0];
            }
            else
            {
                _activeRail = _rails[index + 1];
            }

            UpdateArrowsRotation();

            // The switch sound plays only in the two play modes, not in the editor.
            if (GameManager.GetState().CurrentGameMode == GameMode.PlayMode || GameManager.GetState().CurrentGameMode == GameMode.PlayWhileEditingMode)
            {
                GameManager.GetInstance().railSwitchSound.Play();
            }
            return true;
        }
        else
        {
            Debug.Log("Cant shitch, problem car: " + car.GetCarType() + ", " + car.GetType().ToString());
            car.Blink();
        }
        return false;
    }
    private void CreateStraightRail()
    {
        // Runs along x through the cell centre, from -HEX_CELL_SMALL_RADIUS to
        // +HEX_CELL_SMALL_RADIUS, at height 0.1.
        var rail = new StraightRail(new Vector3(transform.position.x - GameConstants.HEX_CELL_SMALL_RADIUS, 0.1f, transform.position.z), new Vector3(transform.position.x + GameConstants.HEX_CELL_SMALL_RADIUS, 0.1f, transform.position.z), this);
        _rails.Add(rail);
        _activeRail = rail;
    }

    private void CreateCurvedRail()
    {
        var rail = new CurvedRail(new Vector3(transform.position.x - GameConstants.HEX_CELL_SMALL_RADIUS, 0.1f, transform.position.z), new Vector3(transform.position.x + GameConstants.HEX_CELL_SMALL_RADIUS, 0.1f, transform.position.z), this);
        // Rotates only point2 by -60° about the centre, so the endpoints sit 120° apart around the
        // centre instead of 180°. The debug sphere is moved afterwards because the constructor
        // placed it before this rotation.
        rail.point2 = GameUtility.RotatePoint(transform.position, rail.point2, -60 * 2 * Mathf.PI / 360);
        if (GameManager.IsDebug())
        {
            rail.UpdateDebugPrimitives();
        }
        _rails.Add(rail);
        _activeRail = rail;
    }
    private void RotateSegment(float angle)
    {
        foreach (var rail in _rails)
        {
            RotateRail(rail, angle);
            if (GameManager.IsDebug())
            {
                rail.UpdateDebugPrimitives();
            }
        }
    }
    private void RotateRail(Rail rail, float angle)
    {
        // Both endpoints turn about the cell centre, then Recalc refreshes the subclass state.
        rail.point1 = GameUtility.RotatePoint(transform.position, rail.point1, angle);
        rail.point2 = GameUtility.RotatePoint(transform.position, rail.point2, angle);
        rail.Recalc();
    }

    private void UpdateArrowsRotation()
    {
        // Plain straight and curved segments have no arrows to update.
        if (_type == RailSegmenType.Straight || _type == RailSegmenType.Curved)
        {
            return;
        }
        var wing1 = gameObject.transform.Find("segment_switch_arrow_1");
        var wing2 = gameObject.transform.Find("segment_switch_arrow_2");

        // The radian angle from the centre to each endpoint is turned into degrees and negated for
        // the Y rotation; for example π/2 gives -90°.
        wing1.rotation = Quaternion.Euler(new Vector3(90, -360 * GameUtility.GetAngleBetweenPoints(_activeRail.point1, transform.position) / (2 * Mathf.PI), 0)); // tweak
        wing2.rotation = Quaternion.Euler(new Vector3(90, -360 * GameUtility.GetAngleBetweenPoints(_activeRail.point2, transform.position) / (2 * Mathf.PI), 0)); // tweak

    }
    public void HideArrows()
    {
        if (_type == RailSegmenType.Straight || _type == RailSegmenType.Curved)
        {
            return;
        }
        var wing1 = gameObject.transform.Find("segment_switch_arrow_1");
        var wing2 = gameObject.transform.Find("segment_switch_arrow_2");

        // Only the renderers are switched off; the arrow objects stay active.
        wing1.gameObject.GetComponent<Renderer>().enabled = false;
        wing2.gameObject.GetComponent<Renderer>().enabled = false;
    }
    public void ShowArrows()
    {
        if (_type == RailSegmenType.Straight || _type == RailSegmenType.Curved)
        {
            return;
        }
        var wing1 = gameObject.transform.Find("segment_switch_arrow_1");
        var wing2 = gameObject.transform.Find("segment_switch_arrow_2");

        wing1.gameObject.GetComponent<Renderer>().enabled = true;
        wing2.gameObject.GetComponent<Renderer>().enabled = true;
    }
}
