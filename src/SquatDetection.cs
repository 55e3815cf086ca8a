/*
 * Tracks one person through per-frame pose lists and counts squats. GameUpdate passes each
 * non-empty list to DetectSquat, which keeps a pose near the tracked face center via
 * CenterFiltered and smooths the averaged start-part position. InArea then maps its height to
 * about 1 at the calibrated start height and 0 at the target height. A stage machine runs
 * whole-body and key-part calibration, then rest, going, down and back, counting a squat on the
 * return to upright, graded by SquatQualityCheck from the lowest value reached. trackCenter,
 * lastPassedPose, a shared timeOut and recordedPosition carry state between frames.
 */
using System.Collections.Generic;
using UnityEngine;
using static PoseNet;

    public class SquatDetection : MonoBehaviour {
        #region Serialised variables
        /// <summary>
        /// Parts whose lowest confidence must reach bodyPassingScore before calibration starts.
        /// </summary>
        [SerializeField] private CheckParts[] partsToCheck;
        /// <summary>
        /// Parts averaged each frame into the tracked body position; their calibrated average
        /// becomes start.
        /// </summary>
        [SerializeField] private CheckParts[] startPart;
        /// <summary>
        /// Parts whose calibrated average, together with start, places the target height.
        /// </summary>
        [SerializeField] private CheckParts[] targetPart;

        [Header("Detect Whole Body")]
        [Range(0f, 1f)][SerializeField] private float bodyPassingScore = 0.5f;
        [Header("Detect Target parts")]
        [Range(0f, 1f)][SerializeField] private float squatPassingScore = 0.5f;
        /// <summary>
        /// Number of calibration samples collected for start and target; movePartSampleSize is the
        /// smoothing window for the live position.
        /// </summary>
        [SerializeField] private int keyPartSampleSize = 25;
        [SerializeField] private int movePartSampleSize = 2;
        [Header("Detect Movement")]
        [Range(0f, 0.5f)][SerializeField] private float posAccuracy = 0.25f;
        /// <summary>
        /// Fraction of the span from start toward the target-part average at which target is
        /// placed; 0.35 puts it 35 percent of that span away from start.
        /// </summary>
        [SerializeField] private float requiredMovement = 0.35f;

        #endregion

        #region Onscreen display options
        public Pose Pose;
        public Color BoneColor;
        public Color JointsColour;
        public float JointSize = 1f;
        public float FullScreenDrawScale = 1.5f;
        public float SubScreenDrawScale = 0.5f;
        #endregion
        #region Global variables
        protected List<Pose> filteredPoses;
        DetectStage stage;

        float bodyScore;

        /// <summary>
        /// start and target are the calibrated heights that InArea measures between; moved is the
        /// smoothed live start-part position.
        /// </summary>
        Vector2 start, moved, target;

        List<Vector2> startV2s = new List<Vector2>();
        List<Vector2> movedV2s = new List<Vector2>();
        List<Vector2> targetV2s = new List<Vector2>();
        /// <summary>
        /// Face center of the currently tracked pose; CenterFiltered compares against it and
        /// updates it, and GLUpdate draws it.
        /// </summary>
        Vector2 trackCenter;

        /// <summary>
        /// Last pose drawn with a positive score, redrawn when the current pose has none.
        /// </summary>
        private Pose lastDrawPose;
        #endregion

        #region Other variables
        /// <summary>
        /// One deadline shared by UpdateRestTimer and UpdateGoingTimer, so resetting either one
        /// replaces the other's deadline.
        /// </summary>
        private float timeOut;
        /// <summary>
        /// Lowest position seen in the going stage; set to 1 on entering going and to 0 on entering
        /// back, then reseeded on the first frame of each.
        /// </summary>
        float displayedPosition;
        float bodyPosition;

        private bool enableRemainerText = true;
        public float DisplayedPosition { get { return displayedPosition; } }

        /// <summary>
        /// Time.time when the key-part scan began; DetectionFill measures its two-second minimum
        /// from here.
        /// </summary>
        float scanStart;
        bool detectionEnable;
        public bool DetectionEnable { get { return detectionEnable; } set { detectionEnable = value; } }

        #endregion

        /// <summary>
        /// Fed every frame in every stage, and replaced only when calibration ends and after each
        /// counted squat.
        /// </summary>
        private SquatQualityCheck squatQualityCheck = new SquatQualityCheck();
        /// <summary>
        /// Seconds between repeated "lower" reminders while going; restTimeOutLenght is the
        /// interval for "come on" reminders while resting.
        /// </summary>
        float timeOutLenght = 4;
        float restTimeOutLenght = 8;
        /// <summary>
        /// Positions recorded in the current stage; cleared on each stage change, so a count of one
        /// marks the first frame of going or back.
        /// </summary>
        List<float> recordedPosition = new List<float>();

        /// <summary>
        /// Set only inside the DetectionFill getter, so the key-part stage cannot finish unless
        /// that property is read during the scan.
        /// </summary>
        bool scanTimePassed = false;
        Pose lastPassedPose;
        /// <summary>
        /// How many consecutive frames with no pose near the track center are tolerated before
        /// CenterFiltered re-adjusts to the first pose.
        /// </summary>
        int trackAttemp = 15;
        int trackAttempCounter = 15;
        void Awake() {
            enableRemainerText = true;
        }

        /// <summary>
        /// The normal order is wholeBody, targetParts, rest, going, down, back, then rest again;
        /// resuming follows a failed descent and leads back to rest.
        /// </summary>
        public enum DetectStage {
            wholeBody, targetParts, rest, going, down, back, resuming
        }

        public DetectStage Stage { get { return stage; } }

        // Progress of the key part scan, between 0 and 1
        public float DetectionFill {
            get {
                // Outside the key-part stage the fill stays at 0.1.
                float fill = 0.1f;
                if (stage == DetectStage.targetParts) {
                    fill = 1f;
                    // Fill is the smaller of the sample ratio and the elapsed time over two
                    // seconds; with 10 of 25 samples after 1.5 s it is min(0.4, 0.75) = 0.4, and
                    // it becomes 1 once both are complete.
                    float timeFill = (Time.time - scanStart) / 2f;
                    if (timeFill > 1f) {
                        scanTimePassed = true;
                    }
                    if (startV2s.Count < keyPartSampleSize || !scanTimePassed) {
                        float sampleFill = (float)startV2s.Count / keyPartSampleSize;
                        fill = Mathf.Min(sampleFill, timeFill);
                        fill = Mathf.Clamp01(fill);
                    }
                }
                return fill;
            }
        }

        // Call this function every frame to update the detection according to the Poses in the frame
        public void GameUpdate(List<Pose> poses) {
            // DetectSquat indexes the first pose, so empty frames are skipped and leave the stage
            // unchanged.
            if (poses.Count < 1) {
                return;
            }
            DetectSquat(poses);
        }
        public void GLUpdate() {
             GameSetting.Instance.GLRenderer.DrawPoint(trackCenter , Color.red , GameSetting.Instance.cameraController.InOutScale);
        }
        public bool DrawSelectedResult() {
            float drawScale;
            // Outside the game view the larger full-screen scale is used.
            if (GameSetting.Instance.AppStage != AppStage.gameView) {
                drawScale = FullScreenDrawScale;
            } else {
                drawScale = SubScreenDrawScale;
            }
             // Returns true only when a fresh pose is drawn; otherwise the last drawn pose is
             // repeated if there is one.
             if (Pose.score > 0) {
                lastDrawPose = Pose;
                GameSetting.Instance.GLRenderer.DrawResults(new List<Pose>() { Pose }, GameSetting.Instance.cameraController.InOutScale , BoneColor, JointsColour, JointSize, drawScale: drawScale);
                return true;
            } else if (lastDrawPose.score > 0) {
                GameSetting.Instance.GLRenderer.DrawResults(new List<Pose>() { lastDrawPose }, GameSetting.Instance.cameraController.InOutScale, BoneColor, JointsColour, JointSize, drawScale: drawScale);
                return false;
            }
            return false;
        }
        public void StageReset() {
            // Returns to calibration; start and target keep their old values until the key-part
            // stage recomputes them.
            stage = DetectStage.wholeBody;
            bodyScore = 0;

            startV2s = new List<Vector2>();
            targetV2s = new List<Vector2>();
            movedV2s = new List<Vector2>();
            
            scanTimePassed = false;
        }
        public void DisableText() {
            enableRemainerText = false;
        }

        // Append a point to a Vector2 array with a max size
        public void QueueV2(Vector2 vector, int count, ref List<Vector2> list) {
            // AveragePosition yields NaN when no keypoint matched, so such frames are dropped
            // instead of entering the averages.
            if (float.IsNaN(vector[0]) || float.IsNaN(vector[1])) {
                return;
            }
            // Keeps at most count items by dropping the oldest; with count 2 the list holds the
            // two latest positions.
            if (list.Count >= count) {
                list.RemoveAt(0);
            }
            list.Add(vector);
        }

        // Return the average position of a group of keypoints
        public Vector2 AveragePosition(params CheckParts[] parts) {
            if (parts.Length == 0) {
                return Vector2.zero;
            }
            Vector2 total = Vector2.zero;
            int count = 0;
            // Matches by comparing each enum name with the keypoint's part string; a part listed
            // twice is added twice.
            foreach (Keypoint part in Pose.keypoints) {
                for (int i = 0; i < parts.Length; i++) {
                    if (parts[i].ToString() == part.part) {
                        total += part.position;
                        count++;
                    }
                }
            }
            // With no match, count is zero and the result is NaN, which QueueV2 rejects.
            total /= count;
            return total;
        }
        // Return the lowest confidence of a group of keypoints
        public float MinScore(out CheckParts part, params CheckParts[] parts) {
            // Because score starts at 1, a group with no matching keypoint reports 1 and nose,
            // while an empty group reports 0.
            float score = 1f;
            part = CheckParts.nose;
            if (parts.Length == 0) {
                return 0;
            }
            foreach (Keypoint keypoint in Pose.keypoints) {
                for (int i = 0; i < parts.Length; i++) {
                    if (parts[i].ToString() == keypoint.part) {
                        if (keypoint.score < score) {
                            part = parts[i];
                            score = keypoint.score;
                        }
                    }
                }
            }
            return score;
        }
        /// <summary>
        /// Same as the other overload, with the weakest part discarded.
        /// </summary>
        public float MinScore(params CheckParts[] parts) {
            CheckParts part = CheckParts.nose;
            return MinScore(out part, parts);
        }
        // Return the average position of a group of Vector2s
        public Vector2 Average(List<Vector2> list) {
            Vector2 output = Vector2.zero;
            foreach (Vector2 v2 in list) {
                output += v2;
            }
            // An empty list gives the zero vector.
            if (list.Count > 0) {
                output /= list.Count;
            }
            return output;
        }

        /// <summary>
        /// Picks the detected poses that belong to the tracked person: those whose face center lies
        /// within failScore horizontally of the screen middle (discardFailedX) or of trackCenter,
        /// sorted by vertical distance from trackCenter. When none qualify, the last passed pose is
        /// returned instead, for up to trackAttemp frames; after that the first pose is accepted
        /// unfiltered and tracking restarts from it.
        /// </summary>
        private List<Pose> CenterFiltered(List<Pose> poses , bool discardFailedX = false) {
            Pose centerPose = poses[0];
            // Seeds the fallback pose on the first call.
            if (lastPassedPose.score <= 0f) {
                    lastPassedPose = poses[0];
            }
            if (trackAttempCounter <= 0) {
                trackAttempCounter = trackAttemp;
                Debug.Log("Re - adjusted");
                trackCenter = PosenetHelper.GetFaceCenter(poses[0]);
                lastPassedPose = poses[0];
                return poses;
            }
            // Horizontal tolerance, in the same units as the face-center coordinates.
            float failScore = 12.9f;
            List<Pose> safePose = new List<Pose>();
            if (discardFailedX) {
                 foreach (Pose pose in poses) {
                    if (Mathf.Abs(GameSetting.Instance.cameraController.TargetWidth/2 - PosenetHelper.GetFaceCenter(pose).x) < failScore) {
                    safePose.Add(pose);
                }
            }
            } else {
                 foreach (Pose pose in poses) {
                    if (Mathf.Abs(trackCenter.x - PosenetHelper.GetFaceCenter(pose).x) < failScore) {
                        safePose.Add(pose);
                    }
                }
            }
           
            // Each fallback frame uses up one attempt; the returned list holds only the last
            // passed pose.
            if (lastPassedPose.score > 0f && safePose.Count == 0){
                trackAttempCounter -= 1;
                return new List<Pose>(){lastPassedPose};
            }
            // The closest vertical match to the previous face center comes first and becomes the
            // tracked pose.
            safePose.Sort( (a,b)=>{
                return Mathf.Abs(trackCenter.y - PosenetHelper.GetFaceCenter(a).y).CompareTo( Mathf.Abs(trackCenter.y - PosenetHelper.GetFaceCenter(b).y));
                }
            );
            centerPose = safePose[0];
            lastPassedPose = centerPose;
            // A successful match restores the full attempt budget and moves the track center to
            // the chosen face.
            trackAttempCounter = trackAttemp;
             trackCenter = PosenetHelper.GetFaceCenter(centerPose);
            return safePose;
        }
        // Where the main detection logic of squat is and state controls
        private void DetectSquat(List<Pose> poses) {
            // During calibration, poses are filtered against the screen middle; in later stages,
            // against the tracked face center.
            if ((stage == DetectStage.wholeBody) || (stage == DetectStage.targetParts)) {
                 filteredPoses = CenterFiltered(poses , true);
            } else {
                 filteredPoses = CenterFiltered(poses);
            }
            Pose = filteredPoses[0];
            Vector2 screenMiddle = new Vector2(GameSetting.Instance.cameraController.TargetWidth/2,GameSetting.Instance.cameraController.TargetHeight/2);
            // Allowed horizontal offset as a fraction of half the width; with TargetWidth 640 the
            // face must be within 48 of x = 320.
            float ignorePercentage = 0.15f;

            // Start parts are smoothed over movePartSampleSize frames before being mapped to a
            // normalized height.
            QueueV2(AveragePosition(startPart), movePartSampleSize, ref movedV2s);

            moved = Average(movedV2s);
            bodyPosition = InArea(moved);
            // Update the squat posture evaluation status with current positiod
            squatQualityCheck.UpdatePos(bodyPosition);

            switch (stage) {
                case DetectStage.wholeBody:
                    // The weakest whole-body part decides whether calibration can begin.
                    float wholeBodyScore = MinScore(partsToCheck);
                    trackCenter = PosenetHelper.GetFaceCenter(Pose);
                     if (Mathf.Abs(trackCenter.x - screenMiddle.x)/screenMiddle.x > ignorePercentage){
                        ReminderText(ReminderMessage.standAtCentre);
                        break;
                    }
                    if (wholeBodyScore < bodyPassingScore) {
                        // bodyScore keeps the best below-threshold score seen since the last
                        // reset.
                        bodyScore = Mathf.Max(wholeBodyScore, bodyScore);
                        ReminderText(ReminderMessage.standTooClose);
                    } else {
                        // Starts the key-part scan clock that DetectionFill reads.
                        stage = DetectStage.targetParts;
                        scanStart = Time.time;
                    }
                    break;
                case DetectStage.targetParts:
                     if (Mathf.Abs(trackCenter.x - screenMiddle.x)/screenMiddle.x > ignorePercentage){
                        ReminderText(ReminderMessage.standAtCentre);
                        break;
                    }
                    // Samples are taken only while both key-part groups beat squatPassingScore.
                    if (MinScore(startPart) > squatPassingScore) {
                        if (MinScore(targetPart) > squatPassingScore) {
                            // Save key points to the lists
                            if (startV2s.Count < keyPartSampleSize) {
                                GameSetting.Instance.ReminderText.Play(ReminderMessage.standStill);
                                QueueV2(AveragePosition(startPart), keyPartSampleSize, ref startV2s);
                                QueueV2(AveragePosition(targetPart), keyPartSampleSize, ref targetV2s);
                            }
                            // Calculate target coordinates for squat postures assessment
                            start = Average(startV2s);
                            // Lerp with 0.65 places target 35 percent of the way from start to the
                            // target-part average: start.y 300 and a target-part y of 100 give
                            // 230.
                            target = Vector2.Lerp(Average(targetV2s), start, 1 - requiredMovement);
                        }
                    }
                    // Needs both the full sample count and the two-second flag; a new quality
                    // check and an empty record then begin for the first squat.
                    if (startV2s.Count >= keyPartSampleSize && scanTimePassed) {
                        stage = DetectStage.rest;
                        UpdateRestTimer(true);
                        GameSetting.Instance.MainUIController.OnDetectionDone();
                        recordedPosition.Clear();

                        squatQualityCheck = new SquatQualityCheck();

                        GameSetting.Instance.ReminderText.Reset();
                    }
                    break;
                case DetectStage.rest:
                    recordedPosition.Add(bodyPosition);
                    UpdateRestTimer();
                    // Check if the user is start squatting
                    if (bodyPosition < 1f - posAccuracy) {
                        // A drop below 1 - posAccuracy (0.75 by default) starts a squat only while
                        // detection or warm-up is enabled; otherwise the stage stays at rest.
                        if (detectionEnable || GameSetting.Instance.WarmUpEnable) {
                            stage = DetectStage.going;
                            GameSetting.Instance.AnimationController.OnSquatGoing(1f);
                            displayedPosition = 1f;
                            recordedPosition.Clear();
                        }
                    }
                    break;
                case DetectStage.going:
                    recordedPosition.Add(bodyPosition);
                    // The going timer repeats the "lower" reminder unless CheckGoingPosition keeps
                    // pushing the deadline back.
                    UpdateGoingTimer();
                    // Check if the user is going down properly
                    CheckGoingPosition(bodyPosition);
                    // User have done a full squat. Change the stage to below
                    if (bodyPosition < posAccuracy) {
                        // A position below posAccuracy (0.25 by default) counts as full depth.
                        stage = DetectStage.down;
                        GameSetting.Instance.AnimationController.ResetSpeed();
                        recordedPosition.Clear();
                    }
                    break;
                case DetectStage.down:
                    
                    recordedPosition.Add(bodyPosition);
                    // Check if the user is going back up
                    if (bodyPosition > posAccuracy) {
                        // Rising back above posAccuracy starts the return phase, with
                        // displayedPosition reset to 0.
                        stage = DetectStage.back;
                        GameSetting.Instance.AnimationController.OnSquatBack(1f);
                        displayedPosition = 0f;
                        recordedPosition.Clear();
                    }
                    break;
                case DetectStage.back:
                    recordedPosition.Add(bodyPosition);
                    // Check if the user is going up properly
                    CheckBackPosition(bodyPosition);
                    // User is standing straight
                    if (bodyPosition > 1f - posAccuracy) {
                        // Returning above 1 - posAccuracy counts the squat: the graded score goes
                        // to the UI and a fresh quality check starts.
                        stage = DetectStage.rest;
                        UpdateRestTimer(true);
                        GameSetting.Instance.AnimationController.ResetSpeed();
                        GameSetting.Instance.MainUIController.OnSquatCount(squatQualityCheck.GetScore());
                        squatQualityCheck = new SquatQualityCheck();
                        recordedPosition.Clear();
                    }
                    break;
                case DetectStage.resuming:
                    // Waits until the layer-0 animator state's normalized time falls below zero,
                    // then returns to rest with SquatMultiplier set to 0.
                    if (GameSetting.Instance.CharacterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0f) {
                        stage = DetectStage.rest;
                        GameSetting.Instance.CharacterAnimator.SetFloat("SquatMultiplier", 0f);
                    }
                    break;
                default:
                    Debug.LogWarning("Error worng case");
                    break;
            }
        }

        /// <summary>
        /// With resetTimer, the deadline is pushed restTimeOutLenght seconds ahead; otherwise a
        /// "come on" reminder plays each time the deadline passes, and the deadline restarts.
        /// </summary>
        private void UpdateRestTimer(bool resetTimer = false) {
            if (resetTimer) {
                timeOut = Time.time + restTimeOutLenght;
                return;
            }
            if (Time.time > timeOut) {
                ReminderText(ReminderMessage.comeOn);
                timeOut = Time.time + restTimeOutLenght;
            }
        }
        /// <summary>
        /// Same pattern as the rest timer, with the shorter going interval and the "lower"
        /// reminder.
        /// </summary>
        private void UpdateGoingTimer(bool resetTimer = false) {
            if (resetTimer) {
                timeOut = Time.time + timeOutLenght;
                return;
            }
            if (Time.time > timeOut) {
                timeOut = Time.time + timeOutLenght;
                ReminderText(ReminderMessage.lower);
            }
        }

        // Reminder user if they go up during squatting
        private void CheckGoingPosition(float position) {

            // The first frame of going seeds the lowest point with the current position.
            if (recordedPosition.Count <= 1) {
                displayedPosition = position;
            }
            // Each new low resets the going timer, so "lower" plays only after four seconds
            // without progress.
            if (position < DisplayedPosition) {
                displayedPosition = position;
                UpdateGoingTimer(true);
            }
            // Rising more than posAccuracy above the lowest point fails the descent: with a lowest
            // point of 0.5 and posAccuracy 0.25, a position above 0.75 sends the stage to
            // resuming.
            if (position > DisplayedPosition + posAccuracy) {
                ReminderText(ReminderMessage.failedSquat);
                recordedPosition.Clear();
                UpdateRestTimer(true);
                // Resume go down animation
                stage = DetectStage.resuming;
                GameSetting.Instance.AnimationController.OnSquatGoing(-1.5f);
            }
        }

        // Reminder the user if they can't stand straight during squatting
        private void CheckBackPosition(float position) {
            // Here displayedPosition holds the first position of the back stage and is not updated
            // afterwards.
            if (recordedPosition.Count <= 1) {
                displayedPosition = position;
            }
            // With a first back position of 0.3 and posAccuracy 0.25, "higher" plays while the
            // position is below 0.05.
            if (position < DisplayedPosition - posAccuracy && position < posAccuracy) {
                ReminderText(ReminderMessage.higher);

            }
        }

        // Calculate the user's vertical position against the start position and endposition
        // Returns a normalized value, with 1 equal to user's body on the start position

        private float InArea(Vector2 pos) {
            // Height above target divided by the start-to-target span: start.y 300, target.y 200
            // and pos.y 250 give 0.5; values beyond 0 and 1 are not clamped.
            float fullBarHeight = start.y - target.y;
            float output =
                (float)(pos.y - target.y) //Vertical position above target area
                    / fullBarHeight;//Vertical size of the target area
            return output;
        }
        private void ReminderText(ReminderMessage text) {
            // DisableText mutes reminders; only Awake turns them back on.
            if (enableRemainerText) {
                GameSetting.Instance.ReminderText.Play(text);
            }
        }
    }
    /// <summary>
    /// Keeps the lowest normalized position reported; because it starts at 1, values at or above 1
    /// are never recorded.
    /// </summary>
    public class SquatQualityCheck {
        float lowestPoint = 1f;
        const float GradeA = 0.05f;
        const float GradeB = 0.1f;
        // Update the squat posture evaluated
        public void UpdatePos(float pos) {
            if (pos < lowestPoint) {
                lowestPoint = pos;
            }
        }
        /// <summary>
        /// Grades the lowest point: below 0.05 scores 2, below 0.1 scores 1, otherwise 0. Each call
        /// also increments the matching GameData counter, so a lowest point of 0.07 returns 1 and
        /// adds one great count.
        /// </summary>
        public int GetScore() {
            if (lowestPoint < GradeA) {
                GameData.LastAttempPerfectCount +=1;
                return 2;
            } else if (lowestPoint < GradeB){
                GameData.LastAttempGreatCount +=1;
                return 1;
            } else {
                GameData.LastAttempGoodCount +=1;
                return 0;
            }
        }
    }
