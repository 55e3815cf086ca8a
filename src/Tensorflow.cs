/*
 * Plain classes that Newtonsoft.Json fills from the bridge's JSON strings. Each one carries a
 * status string, which AnalyzeManager compares with "success", and a typed result.
 */
using System.Collections.Generic;

#region concete Class

#region Generic 

public class AnalyzeResult {
    public string status { get; set; }
    public string result { get; set; }
}

public class PoseResult {
    public string status { get; set; }
    public List<PoseNet.Pose> result { get; set; }
}

public class GestureResult {
    public string status { get; set; }
    public Gesture result { get; set; }
    public override string ToString() {
        // Returns the default type name and does not include the status or result.
        return base.ToString();
    }
}

public class Gesture {
    public int movement { get; set; }
    public int gesture { get; set; }
    public float baseline { get; set; }
    public float mse { get; set; }

    public override string ToString() {
        return string.Format("movement: {0} | gesture: {1} | baseline: {2} | mse {3}", movement, gesture, baseline, mse);
    }

}
#endregion

#endregion
