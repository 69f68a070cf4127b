/*
 * Describes one scripted step. The executor reads objectId as a car or segment id and interprets
 * the two string arguments by instruction type: arg1 is a distance for moves, an end for coupling
 * and seconds for waits, while arg2 matters only for moves. CreateLevelInstrucionsForIntro builds
 * three separate step lists and returns them together in one list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelIntruction
{
    public LevelIntructionType instructionType;
    public int objectId;
    /// <summary>
    /// Numbers in the arguments are stored as text and parsed with the invariant culture, so they
    /// must use a dot as the decimal separator.
    /// </summary>
    public String arg1;
    public String arg2;

    public static List<List<LevelIntruction>> CreateLevelInstrucionsForIntro()
    {
        List<LevelIntruction> List1 = new List<LevelIntruction>();

        // The first list repeats a four-step pattern for car 98 four times: move forward, throw a
        // segment, back up a shorter distance, then flip the rear coupling. At 3 units per second
        // the 27.0 move takes about 9 seconds.
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.5", objectId = 98, arg2 = "forward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 86 });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "4.5", objectId = 98, arg2 = "backward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "back", objectId = 98 });

        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "27.0", objectId = 98, arg2 = "forward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 111 });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "3.5", objectId = 98, arg2 = "backward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "back", objectId = 98 });

        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.5", objectId = 98, arg2 = "forward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 105 });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "4.5", objectId = 98, arg2 = "backward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "back", objectId = 98 });

        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "23.7", objectId = 98, arg2 = "forward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 77 });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "3.8", objectId = 98, arg2 = "backward" });
        List1.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "back", objectId = 98 });


        // The second list moves car 100 forward and back around a front coupling flip, waits 2
        // seconds and throws a segment. It then repeats the moves with longer distances and ends
        // with a 20 second wait.
        List<LevelIntruction> List2 = new List<LevelIntruction>();
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "2.3", objectId = 100, arg2 = "forward" });
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "front", objectId = 100 });
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "2.3", objectId = 100, arg2 = "backward" });

        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "2.0", objectId = 100 });
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 81 });

        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.2", objectId = 100, arg2 = "forward" });
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "front", objectId = 100 });
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.5", objectId = 100, arg2 = "backward" });
        // Wait ignores objectId, so leaving it unset here has no effect.
        List2.Add(new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "20" });

        List<LevelIntruction> List3 = new List<LevelIntruction>();
        // The third list begins with a 15 second wait, then follows the second list's pattern with
        // car 113 and ends with a 5 second wait.
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "15" });


        // With no arg2 set, this move runs forward.
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "2.3", objectId = 113 });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "front", objectId = 113 });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "2.3", objectId = 113, arg2 = "backward" });

        // The objectId on this Wait is never read; the step simply waits 2 seconds.
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "2.0", objectId = 100 });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.SwitchSegment, objectId = 109 });

        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.2", objectId = 113, arg2 = "forward" });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.ConnectCar, arg1 = "front", objectId = 113 });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.AddDistance, arg1 = "7.5", objectId = 113, arg2 = "backward" });
        List3.Add(new LevelIntruction { instructionType = LevelIntructionType.Wait, arg1 = "5" });


        return new List<List<LevelIntruction>>() { List1, List2, List3 };
    }
}
