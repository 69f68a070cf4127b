/*
 * Moves a rail car along track segments and keeps coupled cars, sounds and collision couplings in
 * step. Each frame, Update turns the speed into a distance and hands it to the car at the moving
 * end of the coupled chain. That car's AddDistance advances its front, back and center points,
 * checks other cars, then pushes each coupled neighbour in turn. The three CarPointState objects
 * must exist before any move, rotation or collision call. setSpeed is the shared entry for
 * starting and stopping: it counts steps in the game state, hides or shows couplings and runs the
 * target check once a run ends.
 */
using GridFramework.Extensions;
using GridFramework.Grids;
using UnityEngine;

public class CarBehaviour : BaseGameObjectBehaviuor
{
    public AudioSource moveAudio;
    public AudioSource stopAudio;
    public AudioSource hornAudio;

    public bool isTarget = false;

    public CarConnection frontConnection;
    public CarConnection backConnection;

    /// <summary>
    /// The front and back points fix the car's heading and length, and the center point fixes
    /// transform.position. All three are null until SetPoints or putCarOnSegment runs.
    /// </summary>
    private CarPointState _frontPoint;
    private CarPointState _backPoint;
    private CarPointState _centerPoint;

    private GameObject _frontPointDebugPrimitive;
    private GameObject _backPointDebugPrimitive;

    private CarType _type = CarType.Unknown;
    private float _speed = 0.0f;
    private bool _isAudiFadeOut;
    private bool _isStopSoundPlayed;

    /// <summary>
    /// Speed of the last start from rest. setSpeed compares its sign with a new start to decide
    /// whether a step is counted.
    /// </summary>
    private float _previousSpeed = 0;

    public void Start()
    {
        // Outside editor mode only locomotives get a collider, so the type must already be set
        // when Start runs.
        if ( GameManager.GetState().CurrentGameMode != GameMode.EditorMode
             && _type != CarType.Loco && _type != CarType.Loco2 )
        {
            return;
        }
        var boxCollider = gameObject.AddComponent<BoxCollider>();
        // Ordinary cars get a centered collider 1.5 long and a kinematic Rigidbody. Target cars
        // get a shorter collider shifted 0.75 forward and no Rigidbody.
        if( !isTarget )
        {
            boxCollider.size = new Vector3(1.5f, 1f, 0.6f);
            boxCollider.center = new Vector3(0f, 0.5f, 0f);

            gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            boxCollider.size = new Vector3(1f, 1f, 0.6f);
            boxCollider.center = new Vector3(0f, 0.0f, 0.75f);
        }
    }

    public void Update()
    {
        if ( _speed != 0f)
        {
            if (moveAudio != null)
            {
                // A fade in progress is cut short by restarting at full volume, but only for
                // locomotives.
                if (!moveAudio.isPlaying || _isAudiFadeOut)
                {
                    if (_type == CarType.Loco || _type == CarType.Loco2)
                    {
                        _isAudiFadeOut = false;
                        moveAudio.Play();
                        moveAudio.volume = 1;
                    }
                }

                // Pitch rises with speed in either direction: a speed of 2.5 or -2.5 gives pitch
                // 2.
                moveAudio.pitch = 1f + Mathf.Abs(_speed / 2.5f);
            }
            var deltaDistance = _speed * Time.smoothDeltaTime;
            Update(deltaDistance, _speed);
        }
        else if( _isAudiFadeOut && moveAudio != null)
        {
            FadeOutAudio();
        }
    }

    // Takes speed and distance that the engine has to travel and updates position accordingly 
    public void Update(float deltaDistance, float speed)
    {
        // The distance is applied by the car at the moving end of the chain: the lead car when
        // going forward, the last car when going back. That edge car then pushes the rest through
        // AddDistanceToChild.
        CarBehaviour currentLoco = null;
        if (speed > 0f)
        {
            currentLoco = FindLeadCar();
            // If the edge car's back end is free, it is coupled by its front and faces the other
            // way, so the distance is negated to move it the same way along the track.
            if (currentLoco != this && (currentLoco.backConnection == null || !currentLoco.backConnection.IsConnected()))
            {
                deltaDistance *= -1;
            }
        }
        else
        {
            currentLoco = FindLastCar();
            if (currentLoco != this)
            {
                // Mirror case: a free front end means the edge car is reversed relative to this
                // car.
                if (currentLoco.frontConnection == null || !currentLoco.frontConnection.IsConnected())
                {
                    deltaDistance *= -1;
                }
            }
        }
        
        currentLoco.AddDistance(deltaDistance, true, true);
    }

    // Public method to sound horn of engine
    public void Horn()
    {
        hornAudio.Play();
    }
    
    // Public method to fade out sound of working movement
    public void FadeOutAudio()
    {
        // Pitch and volume each fall by one unit per second. From pitch 2, the stop sound starts
        // after about 0.7 s, once pitch is below 1.3, and the loop stops after about 0.9 s, below
        // 1.1.
        moveAudio.pitch -= Time.deltaTime;
        moveAudio.volume -= Time.deltaTime;
        
        if (moveAudio.pitch < 1.3 && !_isStopSoundPlayed)
        {
            _isStopSoundPlayed = true;
            stopAudio.Play();
        }

        if (moveAudio.pitch < 1.1)
        {
            _isAudiFadeOut = false;
            moveAudio.Stop();
        }
    }
    
    public void Stop()
    {
        // The flags are set here as well because setSpeed only sets them when the speed was
        // nonzero, so the fade still runs if the car was already stopped.
        _isAudiFadeOut = true;
        _isStopSoundPlayed = false;
        setSpeed(0f);
        // The lever springs back, so a lever still held doesn't start the train again.
        GameManager.GetThrottle().Neutral();
    }

    public void Blink()
    {
        if( GameManager.GetState().CurrentGameMode != GameMode.PlayMode )
            GameManager.GetInstance().carBlinkingObject.GetComponent<BlinkBehaviour>().Blink(transform);
    }
    
    /// <summary>
    /// Walks the front couplings to the free end of the chain. A car whose front coupling is
    /// missing or disconnected is its own lead.
    /// </summary>
    public CarBehaviour FindLeadCar()
    {
        if (frontConnection == null || !frontConnection.IsConnected())
        {
            return this;
        }
        
        // A coupling holds its two cars in either order, so the neighbour is whichever car is not
        // this one.
        var connectedCar = frontConnection.firstCar == this ? frontConnection.secondCar : frontConnection.firstCar;
        return connectedCar.FindEdgeCar(this, frontConnection);
    }
    
    public CarBehaviour FindLastCar()
    {
        if (backConnection == null || !backConnection.IsConnected())
        {
            return this;
        }
        
        var connectedCar = backConnection.firstCar == this ? backConnection.secondCar : backConnection.firstCar;
        return connectedCar.FindEdgeCar(this, backConnection);
    }

    /// <summary>
    /// Leaves each car through the coupling it did not arrive by, because cars can be coupled
    /// front-to-front or back-to-back. Stops at the first car whose outgoing coupling is missing or
    /// disconnected.
    /// </summary>
    public CarBehaviour FindEdgeCar(CarBehaviour prevCar, CarConnection prevConnection)
    {
        var connection = frontConnection == prevConnection ? backConnection : frontConnection;
        if (connection == null || !connection.IsConnected())
        {
            return this;
        }

        var connectedCar = connection.firstCar == this ? connection.secondCar : connection.firstCar;
        return connectedCar.FindEdgeCar(this, connection);
    }

    /// <summary>
    /// Only an uncoupled car can be dropped onto track. It snaps to the nearest hex cell at ground
    /// height and takes the first rail segment there that has no car, or any segment if this is a
    /// target car. Otherwise it returns to where the drag started.
    /// </summary>
    public override void Drop()
    {

        if ((frontConnection == null || !frontConnection.IsConnected()) && 
            (backConnection == null || !backConnection.IsConnected()))
        {
            var point = GameManager.GetInstance().gameGrid.NearestCell(transform.position, HexGrid.CoordinateSystem.Cube);
            point.y = 0;
            foreach (var col in GameUtility.GetObjectsAtPosition(point, 0.1f))
            {
                if ( col.gameObject.GetComponent<RailSegmentBehaviour>() != null 
                     && ( !col.gameObject.GetComponent<RailSegmentBehaviour>().HasCar() || isTarget ) )
                {
                    putCarOnSegment(col.gameObject.GetComponent<RailSegmentBehaviour>());
                    return;
                }
            }
        }

        transform.position = _beforeDragPosition;
    }

    /// <summary>
    /// Both directions do the same thing: the car swaps its ends in place, a 180 degree turn,
    /// instead of the base 60 degree step.
    /// </summary>
    public override void RotateCCW()
    {
        Rotate();
    }

    public override void RotateCW()
    {
        Rotate();
    }
    
    public override void OnDestroy()
    {
        if (GameManager.IsDebug())
        {
            Destroy(_frontPointDebugPrimitive);
            Destroy(_backPointDebugPrimitive);
        }
    }
    
    /// <summary>
    /// Puts the car on the first segment without a car, in FindObjectsOfType order. Returns false
    /// when every segment is taken or none exists.
    /// </summary>
    public override bool PlaceOnDefaultPosition()
    {
        var segments = FindObjectsOfType<RailSegmentBehaviour>();
        if ( segments != null && segments.Length > 0 )
        {
            foreach ( RailSegmentBehaviour segment in segments )
            {
                if( !segment.HasCar() )
                {
                    putCarOnSegment(segment);
                    return true;
                }
            }
        }
        return false;
    }
    
    // Method to set speed of the car
    public void setSpeed(float speed)
    {
        // A step is counted only on a start from rest, when it is the first step or the direction
        // is opposite to the last run's. && binds before ||, so the zero-steps test stands alone.
        // For example, a previous speed of 1 then -2 counts, and 1 then 3 does not.
        if( _speed == 0f && speed != 0f )
        {
            if( _previousSpeed != 0 && Mathf.Sign(speed) != Mathf.Sign(_previousSpeed) || GameManager.GetState().completedSteps == 0)
            {
                GameManager.GetState().completedSteps++;
            }

            _previousSpeed = speed;
            // Couplings are hidden while the car moves and shown again when it stops.
            CarConnection.HideAllConnections();
        }
        else if( speed == 0f && _speed != 0f)
        {
            _isAudiFadeOut = true;
            _isStopSoundPlayed = false;
            CarConnection.ShowAllConnections();
            // Target completion is checked only when the car stops in a play mode at the root
            // menu.
            if( GameManager.GetState().CurrentGameMode == GameMode.PlayMode
                || GameManager.GetState().CurrentGameMode == GameMode.PlayWhileEditingMode )
            {
                if ( GameManager.GetState().CurrentGameMenu == GameMenu.Root)
                {
                    TargetBehaviour.CheckTargetsCompletion();
                }
            }
        }
        _speed = speed;
    }

    public CarPointState GetFrontPoint()
    {
        return _frontPoint;
    }
    
    public CarPointState GetBackPoint()
    {
        return _backPoint;
    }
    
    public CarPointState GetCenterPoint()
    {
        return _centerPoint;
    }
    
    public CarType GetCarType()
    {
        return _type;
    }

    public void SetType(CarType type)
    {
        _type = type;
    }
    
    /// <summary>
    /// The points must be non-null and already hold their segment, basePoint and distance. Their
    /// positions are recomputed before the transform is aligned.
    /// </summary>
    public void SetPoints(CarPointState frontPoint, CarPointState backPoint, CarPointState centerPoint)
    {
        _frontPoint = frontPoint;
        _backPoint = backPoint;
        _centerPoint = centerPoint;
        
        _frontPoint.UpdatePosition();
        _backPoint.UpdatePosition();
        _centerPoint.UpdatePosition();
        
        UpdateCarRotation();
        UpdateCarPosition();
        if (GameManager.IsDebug())
            UpdateDebugPrimitives();
    }
    
    // Add distance to be traveled to all three points (all points have different distance that the car has to travel in case of railway switch
    // in either of three segments)
    private void AddDistance(float deltaDistance, bool checkCollisions, bool recursice)
    {
        // CarPointState.AddDistance returns the distance actually travelled. It is shorter than
        // asked when the point reaches track with no continuation.
        var deltaFrontPoint = _frontPoint.AddDistance(deltaDistance);
        var deltaBackPoint = _backPoint.AddDistance(deltaDistance);

        // update distance traveled by all points
        if (deltaFrontPoint != deltaDistance)
        {
            // The front point was clipped. The back point's full move is undone and redone by the
            // clipped amount so the car keeps its length, and the center moves the same amount.
            // For example, asked 0.5 with the front getting only 0.2, the back moves +0.5, then
            // -0.5, then +0.2.
            _backPoint.AddDistance(-deltaDistance);
            _backPoint.AddDistance(deltaFrontPoint);
            _centerPoint.AddDistance(deltaFrontPoint);
            deltaDistance = deltaFrontPoint;
            if (GameManager.GetState().currentControlledCar != null)
            {
                GameManager.GetState().currentControlledCar.Stop();
            }
        }
        else if (deltaBackPoint != deltaDistance)
        {
            // Same correction when only the back point was clipped. If both were clipped, the
            // front branch above wins.
            _frontPoint.AddDistance(-deltaDistance);
            _frontPoint.AddDistance(deltaBackPoint);
            _centerPoint.AddDistance(deltaBackPoint);
            deltaDistance = deltaBackPoint;
            if (GameManager.GetState().currentControlledCar != null)
            {
                GameManager.GetState().currentControlledCar.Stop();
            }
        }
        else
        {
            _centerPoint.AddDistance(deltaDistance);
        }

        // update points position
        _frontPoint.UpdatePosition();
        _backPoint.UpdatePosition();
        _centerPoint.UpdatePosition();
        
        // update car position using _centerPoint
        UpdateCarPosition();
        
        // update rotation using _backPoint and _frontPoint
        UpdateCarRotation();
        
        // update debug primitives
        if (GameManager.IsDebug())
            UpdateDebugPrimitives();

        // Target cars move but never check collisions or push neighbours.
        if (isTarget)
        {
            return;
        }
        
        if (checkCollisions)
        {
            // Collision handling can shorten the distance, and only the shortened value is passed
            // on to coupled cars.
            deltaDistance = CheckCarCollisions(deltaDistance);
        }
        
        if (recursice)
        {
            AddDistanceToChild(deltaDistance);
        }
    }

    // Pushes all conneted cars in front
    private void AddDistanceToChild(float deltaDistance)
    {
        // Pushes through the coupling on the side the car moves away from: a positive distance
        // through the back coupling, a negative one through the front. The neighbour's distance is
        // negated when the coupling sits on its like-named point, since that car faces the other
        // way. Passing recursive true carries the push along the whole chain.
        if (deltaDistance > 0 && backConnection != null && backConnection.IsConnected())
        {
            if (backConnection.firstCar != this)
            {
                if (backConnection.firstCar.GetBackPoint() == backConnection.firstCarPoint)
                    deltaDistance *= -1;
                backConnection.firstCar.AddDistance(deltaDistance, false, true);
            }
            else
            {
                if (backConnection.secondCar.GetBackPoint() == backConnection.secondCarPoint)
                    deltaDistance *= -1;
                backConnection.secondCar.AddDistance(deltaDistance, false, true);
            }
        }
        else if (deltaDistance < 0 && frontConnection != null && frontConnection.IsConnected())
        {
            if (frontConnection.firstCar != this)
            {
                if (frontConnection.firstCar.GetFrontPoint() == frontConnection.firstCarPoint)
                    deltaDistance *= -1;
                frontConnection.firstCar.AddDistance(deltaDistance, false, true);
            }
            else
            {
                if (frontConnection.secondCar.GetFrontPoint() == frontConnection.secondCarPoint)
                    deltaDistance *= -1;
                frontConnection.secondCar.AddDistance(deltaDistance, false, true);
            }
        }
    }
    
    // pushes all conneted cars in the rear
    private void AddDistanceToParent(float deltaDistance)
    {
        // Mirror of AddDistanceToChild: a negative distance goes through the back coupling and a
        // positive one through the front, with the same sign flip. Recursive is false, so only the
        // directly coupled car moves.
        if (deltaDistance < 0 && backConnection != null && backConnection.IsConnected())
        {
            if (backConnection.firstCar != this)
            {
                if (backConnection.firstCar.GetBackPoint() == backConnection.firstCarPoint)
                    deltaDistance *= -1;
                backConnection.firstCar.AddDistance(deltaDistance, false, false);
            }
            else
            {
                if (backConnection.secondCar.GetBackPoint() == backConnection.secondCarPoint)
                    deltaDistance *= -1;
                backConnection.secondCar.AddDistance(deltaDistance, false, false);
            }
        }
        else if (deltaDistance > 0 && frontConnection != null && frontConnection.IsConnected())
        {
            if (frontConnection.firstCar != this)
            {
                if (frontConnection.firstCar.GetFrontPoint() == frontConnection.firstCarPoint)
                    deltaDistance *= -1;
                frontConnection.firstCar.AddDistance(deltaDistance, false, false);
            }
            else
            {
                if (frontConnection.secondCar.GetFrontPoint() == frontConnection.secondCarPoint)
                    deltaDistance *= -1;
                frontConnection.secondCar.AddDistance(deltaDistance, false, false);
            }
        }
    }

    private float CheckCarCollisions(float deltaDistance)
    {
        // Handles only the first collision found. Destroyed cars, this car, targets and directly
        // coupled cars are skipped.
        foreach ( var car in LevelManager.GetCars() )
        {
            if( car.isDestoryed || car == this || car.isTarget || car.isConnectedToCar(this))
            {
                continue;
            }
            float collisiondistance = 0;
            CarPointState anotherCarCollisionPoint = null;
            // The leading end is tested: the front point when moving forward, the back point when
            // moving back. It is checked against whichever point of the other car shares its
            // segment, the other car's front point first.
            if (deltaDistance > 0)
            {
                if (_frontPoint.segment == car._frontPoint.segment)
                {
                    collisiondistance = CheckTwoPointsCollision(_frontPoint, _backPoint, car._frontPoint, deltaDistance);
                    anotherCarCollisionPoint = car._frontPoint;
                }

                if (_frontPoint.segment == car._backPoint.segment && collisiondistance == 0)
                {
                    collisiondistance = CheckTwoPointsCollision(_frontPoint, _backPoint, car._backPoint, deltaDistance);
                    anotherCarCollisionPoint = car._backPoint;
                }
            }
            else
            {
                if (_backPoint.segment == car._frontPoint.segment)
                {
                    collisiondistance = CheckTwoPointsCollision(_backPoint, _frontPoint, car._frontPoint, deltaDistance);
                    anotherCarCollisionPoint = car._frontPoint;
                }

                if (_backPoint.segment == car._backPoint.segment && collisiondistance == 0)
                {
                    collisiondistance = CheckTwoPointsCollision(_backPoint, _frontPoint, car._backPoint, deltaDistance);
                    anotherCarCollisionPoint = car._backPoint;
                }
            }

            // A nonzero result is the overlap to undo. The car backs off by it without further
            // checks or pushes, couples to the other car unless instructions are executing, and
            // returns the net distance travelled. For example, moving 0.3 with an overlap of -0.1
            // returns 0.2.
            if ( collisiondistance != 0 )
            {
                AddDistance(collisiondistance, false, false);
                if (!GameManager.GetState().isExecutingInstructions)
                    CarConnection.CreateConnection(this, car, deltaDistance > 0 ? _frontPoint : _backPoint, anotherCarCollisionPoint, true, true).Hide();

                return deltaDistance + collisiondistance;
            }
            
            // The shared-segments result is never negative, so it is negated for forward motion to
            // move the car back against its travel.
            collisiondistance = CheckBetweenSegmentsCase(car);
            if (collisiondistance != 0)
            {
                if (deltaDistance > 0)
                {
                    collisiondistance *= -1;
                }
                AddDistance(collisiondistance, false, false);
                if (!GameManager.GetState().isExecutingInstructions)
                {
                    // The coupling is made at whichever end of the other car is nearer this car's
                    // leading point.
                    anotherCarCollisionPoint = GetClosestPoint(deltaDistance > 0 ? _frontPoint : _backPoint, car);
                    CarConnection.CreateConnection(this, car, deltaDistance > 0 ? _frontPoint : _backPoint, anotherCarCollisionPoint, true, true).Hide();
                }
                return deltaDistance + collisiondistance;
            }
        }

        return deltaDistance;
    }

    /// <summary>
    /// Only the two direct couplings are checked, so cars two links away are still tested for
    /// collisions.
    /// </summary>
    private bool isConnectedToCar(CarBehaviour another)
    {
        if (frontConnection != null && frontConnection.IsConnected())
        {
            if (frontConnection.firstCar == another || frontConnection.secondCar == another)
            {
                return true;
            }
        }

        if (backConnection != null && backConnection.IsConnected())
        {
            if (backConnection.firstCar == another || backConnection.secondCar == another)
            {
                return true;
            }
        }

        return false;
    }
    
    //       -A point  B point / another point
    // (car)[<-------][<------>|C point]
    // deltaDistance < 0;
    private float CheckTwoPointsCollision(CarPointState thisPoint, CarPointState thisSecondPoint, CarPointState otherPoint, float deltaDistance)
    {
        // Converts the other point's distance into this point's frame. The caller guarantees both
        // points are on one segment. For example, with rail length 4, another point 1 from the far
        // end gives 3, and a front point at 3.2 moving forward returns 3 - 3.2 = -0.2.
        var otherPointDistance = thisPoint.basePoint == otherPoint.basePoint ?
                otherPoint.distance : otherPoint.segment.GetActiveRail().GetLength() - otherPoint.distance;
        if (deltaDistance > 0 && thisPoint.distance > otherPointDistance)
        {
            // If the trailing point on the same segment is also past the other point, the other
            // car lies behind this one and there is no collision.
            if (thisSecondPoint.segment == thisPoint.segment && thisSecondPoint.distance >= otherPointDistance)
            {
                return 0;
            }
            return otherPointDistance - thisPoint.distance;
        }
        else if (deltaDistance < 0 && thisPoint.distance < otherPointDistance)
        {
            if (thisSecondPoint.segment == thisPoint.segment && thisSecondPoint.distance <= otherPointDistance)
            {
                return 0;
            }
            return otherPointDistance - thisPoint.distance;
            
        }

        return 0;
    }
    
    // case when back/front shares segment B with top/bot of the other car
    private float CheckBetweenSegmentsCase(CarBehaviour anotherCar)
    {
        // Applies only when both cars span the same two segments. In the same orientation each
        // front is measured to the other's back; when reversed, front is measured to front and
        // back to back. Returns the smaller straight-line gap, and 0 when the segments do not
        // match.
        if (_frontPoint.segment == anotherCar._frontPoint.segment &&
            _backPoint.segment == anotherCar._backPoint.segment)
        {
            return Mathf.Min(
                Vector3.Distance(_frontPoint.position, anotherCar._backPoint.position),
                Vector3.Distance(_backPoint.position, anotherCar._frontPoint.position));
        }

        if (_frontPoint.segment == anotherCar._backPoint.segment &&
            _backPoint.segment == anotherCar._frontPoint.segment)
        {
            return Mathf.Min(
                Vector3.Distance(_frontPoint.position, anotherCar._frontPoint.position),
                Vector3.Distance(_backPoint.position, anotherCar._backPoint.position));
        }

        return 0f;
    }
    
    /// <summary>
    /// Ties go to the other car's back point.
    /// </summary>
    private CarPointState GetClosestPoint(CarPointState thisCarPoint, CarBehaviour anotherCar)
    {
        var frontMagnitude = Vector3.Distance(thisCarPoint.position, anotherCar._frontPoint.position);
        var backMagnitude = Vector3.Distance(thisCarPoint.position, anotherCar._backPoint.position);

        if (frontMagnitude < backMagnitude)
        {
            return anotherCar._frontPoint;
        }
        else
        {
            return anotherCar._backPoint;
        }
    }
    
    // places the car in the middle of the given segment and sets up its points
    private void putCarOnSegment(RailSegmentBehaviour segment)
    {
        var carPos = segment.GetActiveRail().GetPointAtDistance(segment.GetActiveRail().GetLength() / 2, segment.GetActiveRail().point1);
        
        transform.position = carPos;
        
        _frontPoint = new CarPointState();
        _backPoint = new CarPointState();
        _centerPoint = new CarPointState();
        
        _frontPoint.segment = segment;
        _backPoint.segment = segment;
        _centerPoint.segment = segment;
        _frontPoint.basePoint = segment.GetActiveRail().point1;
        _backPoint.basePoint = segment.GetActiveRail().point1;
        _centerPoint.basePoint = segment.GetActiveRail().point1;
        
        // The car is 1.5 long and centered, with every distance measured from point1. A rail of
        // length 4 gives back 1.25, center 2.0 and front 2.75.
        _backPoint.distance = (segment.GetActiveRail().GetLength() - 1.5f) / 2;
        _frontPoint.distance = (segment.GetActiveRail().GetLength() - 1.5f) / 2 + 1.5f;
        _centerPoint.distance = (segment.GetActiveRail().GetLength() - 1.5f) / 2 + 0.75f;
        
        _frontPoint.UpdatePosition();
        _backPoint.UpdatePosition();
        _centerPoint.UpdatePosition();
        
        UpdateCarRotation();
        
        if (GameManager.IsDebug())
            UpdateDebugPrimitives();
    }

    private void UpdateCarPosition()
    {
        transform.position = _centerPoint.position;
    }

    private void UpdateCarRotation()
    {
        // The heading comes from the line between the front and back points, converted to degrees
        // and applied negated as a Y rotation.
        var angle = GameUtility.GetAngleBetweenPoints(_frontPoint.position, _backPoint.position) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, -angle, 0);
    }

    private void UpdateDebugPrimitives()
    {
        // Each sphere is created once and then reused: green marks the front point and red the
        // back.
        if(_frontPointDebugPrimitive == null)
        {
            _frontPointDebugPrimitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _frontPointDebugPrimitive.transform.localScale = new Vector3( 0.25f, 0.25f, 0.25f );
            _frontPointDebugPrimitive.GetComponent<Renderer>().material.color = Color.green;
        }
        _frontPointDebugPrimitive.transform.position = _frontPoint.position;

        if(_backPointDebugPrimitive == null)
        {
            _backPointDebugPrimitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _backPointDebugPrimitive.transform.localScale = new Vector3( 0.25f, 0.25f, 0.25f );
            _backPointDebugPrimitive.GetComponent<Renderer>().material.color = Color.red;
        }
        _backPointDebugPrimitive.transform.position = _backPoint.position;
    }
    
    private void Rotate()
    {
        // Swapping the end points and reversing all three turns the car end-for-end. Each distance
        // is re-measured from the rail's other end, so the positions stay put and only the heading
        // flips.
        var tmp = _frontPoint;
        _frontPoint = _backPoint;
        _backPoint = tmp;
        
        _frontPoint.ReversePoint();
        _backPoint.ReversePoint();
        _centerPoint.ReversePoint();

        UpdateCarPosition();
        UpdateCarRotation();

        if (GameManager.IsDebug())
            UpdateDebugPrimitives();
    }
}
