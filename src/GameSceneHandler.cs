/*
 * Holds inspector-assigned animators for the home and game views, the two ball transforms, the
 * scene-change and smoke effects and the game and home position transforms, and exposes each
 * through a getter-only property. Other scripts can read these references but not reassign them.
 * Each property returns whatever was assigned in the inspector, or null if nothing was.
 */
using UnityEngine;

public class GameSceneHandler : MonoBehaviour
{
    [SerializeField]
    private Animator homeBackground;
    [SerializeField]
	private Animator homeProps;
    [SerializeField]
	private Animator gameBackground;
    [SerializeField]
	private Animator gameProps;
    [SerializeField]
	private Transform normalBall;
    [SerializeField]
	private Transform successedBall;
    [SerializeField]
	private Transform changeSenceEffect;
    [SerializeField]
	private Transform smokeEffect;
    [SerializeField]
	private Transform gamePosition;
    [SerializeField]
	private Transform homePosition;

    #region Properties

    public Animator HomeBackground { get { return homeBackground; } }
	public Animator HomeProps { get { return homeProps; } }
	public Animator GameBackground { get { return gameBackground; } }
	public Animator GameProps { get { return gameProps; } }
    public Transform NormalBall { get { return normalBall; } }
    public Transform SuccessedBall { get { return successedBall; } }
	public Transform ChangeSenceEffect { get { return changeSenceEffect; } }
	public Transform SmokeEffect { get { return smokeEffect; } }
	public Transform GamePosition { get { return gamePosition; } }
	public Transform HomePosition { get { return homePosition; } }

	#endregion

}
