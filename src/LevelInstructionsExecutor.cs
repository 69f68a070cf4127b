/*
 * Plays a scripted list of car moves, coupling toggles, switch throws and waits.
 * ExecuteInstructions loads the list. Each frame, Update asks ExecuteCurrentInstruction whether
 * the current step has finished, and if so it advances, loops back, or clears everything at the
 * end. Progress of a step that spans frames lives in the car, distance and wait fields, and the
 * car and distance fields are reset between steps. GameState.isExecutingInstructions stays set
 * until a non-looping list ends or StopAllInstructions runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LevelInstructionsExecutor : MonoBehaviour
{
    private List<LevelIntruction> _instructions;
    private LevelIntruction _currentExecutingInstruction;
    private bool _loop;
    private float _currentInstructionDistance;
    private CarBehaviour _currentCar;
    private float _targetDistance;
    private float _currentWaitSeconds;
    private float _targetWaitSeconds = -1f;

    /// <summary>
    /// The list must hold at least one instruction, because the first one is read at once.
    /// </summary>
    public void ExecuteInstructions(List<LevelIntruction> instructions, bool loop)
    {
        GameManager.GetState().isExecutingInstructions = true;
        _loop = loop;
        _instructions = instructions;
        _currentExecutingInstruction = instructions[0];
    }

    public static void StopAllInstructions()
    {
        Debug.Log("Stop executing instructions!");
        GameManager.GetState().isExecutingInstructions = false;
        LevelInstructionsExecutor[] executors = FindObjectsOfType<LevelInstructionsExecutor>();
        foreach (LevelInstructionsExecutor executor in executors)
        {
            // Fields are cleared before Destroy because destruction takes effect only at the end
            // of the frame; an Update still due this frame then finds nothing to run.
            executor._instructions = null;
            executor._currentExecutingInstruction = null;
            Destroy(executor);
        }

    }

    // Update is called once per frame    
    public void Update()
    {
        if (_currentExecutingInstruction != null && ExecuteCurrentInstruction())
        {
            // The end of the list is detected by reference to its last element, and the next step
            // is found with IndexOf. Clearing the car and distance makes the next move look up its
            // own car.
            if (_instructions[_instructions.Count - 1] == _currentExecutingInstruction)
            {
                if (_loop)
                {
                    _currentExecutingInstruction = _instructions[0];
                    _currentCar = null;
                    _currentInstructionDistance = 0;
                }
                else
                {
                    GameManager.GetState().isExecutingInstructions = false;
                    _currentExecutingInstruction = null;
                    _instructions = null;
                    _currentCar = null;
                    _currentInstructionDistance = 0;
                }
            }
            else
            {
                _currentExecutingInstruction = _instructions[_instructions.IndexOf(_currentExecutingInstruction) + 1];
                _currentCar = null;
                _currentInstructionDistance = 0;
            }
        }
    }

    private bool ExecuteCurrentInstruction()
    {
        // Returns true once the step is done. A move looks up its car on its first frame only and
        // is skipped if no car has that id. Its distance is parsed with the invariant culture, so
        // "7.5" reads the same in every locale.
        if (_currentExecutingInstruction.instructionType == LevelIntructionType.AddDistance)
        {
            if (_currentCar == null)
            {
                _currentCar = GameUtility.GetCarById(_currentExecutingInstruction.objectId);
                if (_currentCar == null)
                {
                    return true;
                }
                _targetDistance = float.Parse(_currentExecutingInstruction.arg1, CultureInfo.InvariantCulture);
            }
            // Cars advance 3 units per second, negated for "backward"; any other arg2, including
            // none, moves forward. If the smoothed frame time is 0, a 1/30 second step is used
            // instead.
            float forwardValue = 3f;
            if (_currentExecutingInstruction.arg2 == "backward")
            {
                forwardValue *= -1;
            }
            float delta = forwardValue * Time.smoothDeltaTime * Math.Sign(_targetDistance);
            if (delta == 0)
            {
                delta = forwardValue * (1 / 30f) * Math.Sign(_targetDistance);
            }
            _currentCar.Update(delta, forwardValue);
            _currentInstructionDistance += delta;
            // The step ends once the accumulated distance exceeds the target. For example, a
            // target of 7.5 at 60 frames per second adds 0.05 per frame and finishes after about
            // 151 frames, roughly 2.5 seconds.
            if (Mathf.Abs(_currentInstructionDistance) > Mathf.Abs(_targetDistance))
            {
                CarConnection.ShowAllConnections();
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (_currentExecutingInstruction.instructionType == LevelIntructionType.ConnectCar)
        {
            // A coupling toggle finishes in one frame even when the car or its connection is
            // missing; arg1 "front" or "back" picks which end to flip.
            CarBehaviour car = GameUtility.GetCarById(_currentExecutingInstruction.objectId);
            if (car != null)
            {
                if (_currentExecutingInstruction.arg1 == "front")
                {
                    if (car.frontConnection != null)
                    {
                        car.frontConnection.SetConnected(!car.frontConnection.IsConnected(), false);
                    }
                    else
                    {
                        Debug.Log("No connection cant execute connect instruction");
                    }
                }
                if (_currentExecutingInstruction.arg1 == "back")
                {
                    if (car.backConnection != null)
                    {
                        car.backConnection.SetConnected(!car.backConnection.IsConnected(), false);
                    }
                    else
                    {
                        Debug.Log("No connection cant execute connect instruction");
                    }
                }
            }
            return true;
        }
        else if (_currentExecutingInstruction.instructionType == LevelIntructionType.SwitchSegment)
        {
            RailSegmentBehaviour railSegment = GameUtility.GetRailSegmentById(_currentExecutingInstruction.objectId);
            if (railSegment != null)
            {
                railSegment.Switch();
            }
            return true;
        }
        else if (_currentExecutingInstruction.instructionType == LevelIntructionType.Wait)
        {
            // A value of -1 marks that no wait is running. The seconds are parsed on the wait's
            // first frame, and the marker is restored when it ends so the next Wait parses its own
            // value.
            if (_targetWaitSeconds == -1f)
            {
                _targetWaitSeconds = float.Parse(_currentExecutingInstruction.arg1, CultureInfo.InvariantCulture);
                _currentWaitSeconds = 0;
            }
            _currentWaitSeconds += Time.smoothDeltaTime;
            if (_currentWaitSeconds > _targetWaitSeconds)
            {
                _targetWaitSeconds = -1f;
                return true;
            }
            else {
                return false;
            }
        }

        // Unknown instruction types finish at once, so they are skipped.
        return true;
    }
}
