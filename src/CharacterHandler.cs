/*
 * Exposes one character's Inspector-assigned parts through read-only properties: animator, face
 * renderer, face textures, plain model and coin effect. The current face level is its only
 * settable state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterHandler : MonoBehaviour
{
    [SerializeField]
    protected Animator characterAnimator; //The Animator component to control

    [SerializeField]
    protected SkinnedMeshRenderer skinnedMeshRenderer; //The skin to change the face

    [SerializeField]
    protected List<Texture> characterFaceTexture; // face list with lighting

    [SerializeField]
    protected Transform normalCharacter; //No skeleton

    [SerializeField]
    protected Transform coinsAnimation; //Coins appear

    private int currentFaceLevel = 0;

    public Transform NormalCharacter { get { return normalCharacter; } }

    public Transform CoinsAnimation { get { return coinsAnimation; } }

    public List<Texture> CharacterFaceTexture { get { return characterFaceTexture; } }

    public SkinnedMeshRenderer SkinnedMeshRenderer { get { return skinnedMeshRenderer; } }
    /// <summary>
    /// AnimationController.FaceChange sets this together with the material texture. Setting it
    /// alone does not change the face shown.
    /// </summary>
    public int CurrentFaceLevel { get { return currentFaceLevel; } set { currentFaceLevel = value; } }

    public Animator CharacterAnimator { get { return characterAnimator; } }
}
