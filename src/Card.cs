/*
 * Drives one playing card: its value and suit, its face texture, and its per-frame behaviour.
 * Update runs four independent jobs each frame: an idle drift while the card sits in a stack other
 * than the waste, a looping frame animation for face cards, a timed blend of shader values that
 * switches the card's level of detail by camera distance, and a timed flip from face down to face
 * up. Start and Update use the materials and the CardGame reference that Setup assigns, so Setup
 * has to run first. Cards with a MeshFilter choose their face by shifting mesh UVs; other cards
 * choose it with texture offsets into a 5-column, 3-row atlas. Fades swap between an opaque and a
 * transparent material set through iTween, and selection and hover requests are passed to
 * CardGame, which calls back into the colour methods.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;

public class Card : MonoBehaviour, IVisualMessageTarget
{
    public enum CardColor
    {
        Red,
        Black
    }

    /// <summary>
    /// Tints written to the renderer's second material slot by UpdateColor for the highlighted and
    /// selected states; selectColor is also put on slot 0 by HighlightBack. Both default to white,
    /// which leaves the card untinted until they are set in the Inspector.
    /// </summary>
    public Color highlightColor = new Color(1.0f, 1.0f, 1.0f);
    public Color selectColor = new Color(1.0f, 1.0f, 1.0f);

    /// <summary>
    /// The level-of-detail steps, encoded in the shader as two blend floats: CLOSE is (0,0), MID is
    /// (1,0) and FAR is (1,1) for _FirstBlendValue and _SecondBlendValue.
    /// </summary>
    [System.Serializable]
    public enum CardSize
    {
        CLOSE,
        MID,
        FAR
    }

    /// <summary>
    /// Shared by every card; all three base measurements are scaled by the same factor of 1.7.
    /// </summary>
    public static Vector3 CardDimensions = new Vector3(0.064f, 0.0007f, 0.089f) * 1.7f;

    /// <summary>
    /// Hysteresis state for UpdateCardSize: once a size has been set, a new size is applied only
    /// after the game's distance has moved more than transitionDist from lastSetDistance.
    /// </summary>
    private bool initialSizeSet = false;
    private float lastSetDistance = 0f;
    /// <summary>
    /// With lastSetDistance at 1.0, a reported distance of 1.15 changes nothing, while 1.25 starts
    /// a transition and makes 1.25 the new baseline.
    /// </summary>
    public float transitionDist = 0.2f;
    /// <summary>
    /// currentSize is changed as soon as a transition starts, not when its lerp ends; desiredSize
    /// holds the target that AnimateCardSizeTransition reads.
    /// </summary>
    private CardSize currentSize = CardSize.MID;
    private CardSize desiredSize =CardSize.MID;    private bool isAnimatingCardSize = false;
    /// <summary>
    /// cardSizeMaterial is the per-card transparent face material used for fades. backMaterial is
    /// taken from renderer slot 1 in Setup and is swapped in with it.
    /// </summary>
    private Material cardSizeMaterial;    private Material backMaterial;    private Material sideMaterial;
    private Material opaqueCardSizeMaterial;
    public Material opaqueBackMaterial;
    public Material opaqueSideMaterial;
    /// <summary>
    /// The suit and face-card arrays are indexed by (int)suit, so their order has to follow the
    /// Suit enum.
    /// </summary>
    public Material[] suitMaterials;
    public Material[] opaqueSuitMaterials;
    public Material[] faceCardMaterials;
    public Material[] opaqueFaceCardMaterials;

    public bool IsAnimating { get; set; }
    public Animation cardAnimation;
    public GameObject cardFlipRoot;

    public MeshRenderer cardMeshRenderer;
    public MeshFilter cardMeshFilter;
    public Material faceMaterial;
    public GameObject trailEffect;
    public GameObject highlightSprite;
    public GameObject selectSprite;
    public GameObject deckHighlightSprite;

    public Animator cardAnimator;
    public enum Animations
    {
        ComingAtYou,
        Flip,
        Sneak,
        Wiggle
    };

    /// <summary>
    /// Listed in the same order as the Animations enum, so an enum value can serve as an index.
    /// </summary>
    private string[] animationNames = new string[4] {
        "ComingAtYou",
        "Flip",
        "Sneak",
        "Wiggle"
    };


    /// <summary>
    /// Mirrors (int)value and is set in Setup; SerializeField makes it visible in the Inspector.
    /// </summary>
    [SerializeField]
    private float displayValue;

    /// <summary>
    /// Length is a count sentinel. Hearts and diamonds are red in GetColor, and the numeric order
    /// indexes both the material arrays and the face-animation tables.
    /// </summary>
    public enum Suit
    {
        Club,
        Spade,
        Heart,
        Diamond,
        Length
    };

    /// <summary>
    /// Ace is 0 and King is 12. IsFaceCard treats anything above 9 as a face card, and the face
    /// tables use value - 10, which gives 0 to 2 for Jack, Queen and King.
    /// </summary>
    public enum Value
    {
        Ace,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King,
        Length
    };

    private GameObject animateCard;

    private Value value;
    private Suit suit;

    //Game Variables

    //parents + children
    private CardStack parentStack = null;    private Card parentCard = null;
    private Card childCard = null;
    private bool faceUp;
    private bool isSelected;    private bool highlighted;
    private bool selected      = false;
    private bool lookedOn      = false;
    private bool hasBeenSetUp = false;
    //Remember Where YOu Came From
    private Vector3 deckLocation;
    /// <summary>
    /// Stored by callers through SetDeckLocation and SetStackPosition and returned unchanged by the
    /// getters; this class never moves the card to them itself.
    /// </summary>
    private Vector3 stackLocation;
    private Quaternion stackRotation;

    //Drift
    private Vector3 cardDriftVelocity = Vector3.zero;
    /// <summary>
    /// Drift and rotation timers count down from a random period; when they run out, the velocity
    /// is reversed so the motion swings back and forth around its start.
    /// </summary>
    private Vector3 cardRotationVelocity = Vector3.zero;
    private CardGame cardGame;
    private float cardDriftTime = 0.0f;
    private float cardRotationTime = 0.0f;
    private float cardDriftTimer = 0.0f;
    private float cardRotationTimer = 0.0f;

    //Flip Variables
    private bool isFlipping = false;
    /// <summary>
    /// Goes from 0 to about 180 during a flip; Update turns it into the flip root's rotation and
    /// lift.
    /// </summary>
    private float curFlipAngle = 0.0f;

    /// <summary>
    /// currentFaceFrame is an atlas cell index. A face card rests for faceChillTime (5 s) between
    /// loops and shows each frame for faceAnimateTime (0.2 s).
    /// </summary>
    private int currentFaceFrame = 0;
    private bool isFaceAnimating = false;
    private float faceChillTime = 5.0f;
    private float faceAnimateTime = .2f;
    private float faceAnimateTimer = 0.0f;
    public CardGame myCardGame { get { return cardGame; } }
    // Use this for initialization
    void Start()
    {
        // The first UpdateDrift call picks a random drift velocity and period. The MID size set
        // here is only the starting look; UpdateCardSize replaces it on later frames.
        IsAnimating = false;
        UpdateDrift();
        SetCardSizeImmediate(CardSize.MID);
    }

    /// <summary>
    /// State for the one-second shader lerp that LerpShaderValue arms and Update advances; only one
    /// property can be lerped at a time.
    /// </summary>
    private float LODTimer = 0.0f;
    private float LODStart = 0.0f;
    private float LODEnd = 0.0f;
    private string LODProperty = "";

    // Update is called once per frame
    void Update()
    {
        // Drift only runs during a current game while no other animation is playing and the card
        // lies in a stack other than the waste.
        if(cardGame.CurrentGame &&
            IsAnimating == false &&
	        parentStack != cardGame.waste &&
            parentStack != null)
        {
            // The timer counts down; when it runs out, UpdateDrift reverses the velocity and
            // resets the period. Otherwise the first child's local position moves, so the card's
            // own transform stays where its stack placed it. At a z velocity of 0.002 and a period
            // of 2.8 s, the offset reaches 0.0056 and then returns.
            cardDriftTimer -= Time.deltaTime;
            if (cardDriftTimer < 0.0f)
            {
                UpdateDrift();
            }
            else
            {
                if (parentStack == null)
                {
                    transform.GetChild(0).localPosition += cardDriftVelocity * Time.deltaTime;
                }
                else
		        {
			        transform.GetChild(0).localPosition += cardDriftVelocity * Time.deltaTime;
		        }
            }
        }

        // The frame animation applies only to face cards drawn with materials, not meshes, while
        // they sit in a stack.
        if (parentStack != null &&
            IsFaceCard() && cardMeshFilter == null &&
            cardGame.CurrentGame)
        {
            // During a loop the timer blends from the current frame to the next one; every 0.2 s
            // AdvanceFaceFrame steps the frame and the blend restarts at 0.
            if (isFaceAnimating)
            {
                faceAnimateTimer += Time.deltaTime;
                if (faceAnimateTimer > faceAnimateTime)
                {
                    AdvanceFaceFrame();
                    faceAnimateTimer = 0.0f;
                }
                else
                {
                    SetFaceFrameBlendFactor(faceAnimateTimer / faceAnimateTime);
                }
            }
            else
            {
                // While resting, the same timer counts the pause; after 5 s the next loop starts.
                faceAnimateTimer += Time.deltaTime;
                if (faceAnimateTimer > faceChillTime)
                {
                    isFaceAnimating = true;
                    faceAnimateTimer = 0.0f;
                }
            }
        }

        // Distance-based size changes wait until other animations have finished.
        if(!IsAnimating)
        {
            UpdateCardSize();
        }
        
        
        // The blend runs for a fixed 1 s, and the last step writes LODEnd exactly so the property
        // does not stop just short of its target. Only renderer slot 0 is written.
        if (isAnimatingCardSize)
        {
            float fAnimationLength = 1.0f;
            LODTimer += Time.deltaTime;
            if (LODTimer >= fAnimationLength)
            {
                cardMeshRenderer.materials[0].SetFloat(LODProperty, LODEnd);
                isAnimatingCardSize = false;
            }
            else
            {
                float lerpValue = Mathf.Lerp(LODStart, LODEnd, LODTimer / fAnimationLength);
                cardMeshRenderer.materials[0].SetFloat(LODProperty, lerpValue);
            }
        }

        if (isFlipping)
        {
            // Advances at 540 degrees per second, so a flip from 0 to 180 takes about a third of a
            // second. It ends within 2 degrees of 180 to allow for frame steps that overshoot.
            curFlipAngle += 270.0f * (Time.deltaTime * 2.0f);
            if (180.0f - curFlipAngle <= 2.0f)
            {
                isFlipping = false;
                faceUp = true;
                // Finishing sets faceUp and squares the card through UpdateFlip, asks the game to
                // recompute valid moves with the card now face up, and reapplies the colours that
                // UpdateColor cleared while the flip was running.
                cardFlipRoot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                //Orient Card
                UpdateFlip();
                cardGame.PopulateValidMoves();
                UpdateColor();
            }
            else
            {
                // The lift peaks at 0.2 halfway through and is 0 at both ends; at 45 degrees it is
                // (1 - 45/90) * 0.2 = 0.1. The rotation runs from 180 (face down) toward 0 (face
                // up).
                float newHeight = (1.0f - Mathf.Abs(90.0f - curFlipAngle) / 90.0f) * 0.2f;
                cardFlipRoot.transform.localPosition = new Vector3(0.0f, newHeight, 0.0f);
                cardFlipRoot.transform.localRotation = Quaternion.Euler(new Vector3(180.0f - curFlipAngle, 0.0f, 0.0f));
            }
        }
    }

    public bool IsFlipping()
    {
        return isFlipping;
    }

    /// <summary>
    /// Makes the next UpdateCardSize call behave like the first one, snapping to the game's size
    /// without animating.
    /// </summary>
    public void ResetCardSize()
    {
        lastSetDistance = 0f;
        initialSizeSet = false;
    }
    /// <summary>
    /// Reads the size and distance the game has decided on. Face cards and mesh cards are skipped
    /// because their shader blend values serve other purposes or are not used.
    /// </summary>
    protected void UpdateCardSize()
    {
        if(isAnimatingCardSize || cardMeshFilter != null)
        {
            return;
        }
        if(IsFaceCard())
        {
            return;
        }
        CardSize newSize = cardGame.desiredSize;
        float distance = cardGame.lastSizeDistance;

        // The first time a size differs, it is applied instantly and the distance becomes the
        // baseline. After that, a change is applied only once the distance has moved past
        // transitionDist.
        if(newSize != currentSize)
        {
            if(!initialSizeSet){
                SetCardSizeImmediate(newSize);
                currentSize = newSize;
                lastSetDistance = distance;
                initialSizeSet=true;
                return;
            }
            if(Mathf.Abs(distance - lastSetDistance)>transitionDist){
                lastSetDistance = distance;
                desiredSize = newSize;
                // Update does not run on an inactive object, so a lerp could not advance there;
                // the size is snapped instead.
                if(this.gameObject.activeInHierarchy){
                    AnimateCardSizeTransition();
                } else {
                    SetCardSizeImmediate(newSize);
                }
            }
        }
        else if(!initialSizeSet)
        {
            lastSetDistance = distance;
            initialSizeSet=true;
        }
    }

    /// <summary>
    /// Arms the lerp in Update. Calling it again restarts the timer and replaces the property being
    /// blended.
    /// </summary>
    protected void LerpShaderValue(float start, float end, string property)
    {
        isAnimatingCardSize = true;
        LODStart = start;
        LODEnd = end;
        LODProperty = property;
        LODTimer = 0.0f;

    }


    /// <summary>
    /// Writes the size's blend pair to both material copies and to the renderer's slot 0, so the
    /// card looks the same whichever set is installed.
    /// </summary>
    protected void SetCardSizeImmediate(CardSize size)
    {
        if (IsFaceCard() || cardMeshFilter != null)
        {
            return;   
        }
        switch(size)
        {
            case CardSize.CLOSE:
                cardSizeMaterial.SetFloat("_FirstBlendValue", 0.0f);
                cardSizeMaterial.SetFloat("_SecondBlendValue", 0.0f);                opaqueCardSizeMaterial.SetFloat("_FirstBlendValue", 0.0f);                opaqueCardSizeMaterial.SetFloat("_SecondBlendValue", 0.0f);                cardMeshRenderer.materials[0].SetFloat("_FirstBlendValue", 0.0f);
                cardMeshRenderer.materials[0].SetFloat("_SecondBlendValue", 0.0f);
                break;
            case CardSize.MID:
                cardSizeMaterial.SetFloat("_FirstBlendValue", 1.0f);
                cardSizeMaterial.SetFloat("_SecondBlendValue", 0.0f);                opaqueCardSizeMaterial.SetFloat("_FirstBlendValue", 1.0f);                opaqueCardSizeMaterial.SetFloat("_SecondBlendValue", 0.0f);                cardMeshRenderer.materials[0].SetFloat("_FirstBlendValue", 1.0f);
                cardMeshRenderer.materials[0].SetFloat("_SecondBlendValue", 0.0f);
                break;
            case CardSize.FAR:
                cardSizeMaterial.SetFloat("_FirstBlendValue", 1.0f);
                cardSizeMaterial.SetFloat("_SecondBlendValue", 1.0f);                opaqueCardSizeMaterial.SetFloat("_FirstBlendValue", 1.0f);                opaqueCardSizeMaterial.SetFloat("_SecondBlendValue", 1.0f);                cardMeshRenderer.materials[0].SetFloat("_FirstBlendValue", 1.0f);
                cardMeshRenderer.materials[0].SetFloat("_SecondBlendValue", 1.0f);
                break;
        }       
    }

    /// <summary>
    /// Only neighbouring steps animate: CLOSE and MID through _FirstBlendValue, MID and FAR through
    /// _SecondBlendValue. A jump between CLOSE and FAR is applied at once. From MID, any target
    /// other than CLOSE is treated as FAR.
    /// </summary>
    protected void AnimateCardSizeTransition()
    {
	    if(cardMeshFilter != null)
	    {
		    return;
	    }

        switch(currentSize)
        {
            case CardSize.CLOSE:
                if(desiredSize == CardSize.MID)
                {
                    LerpShaderValue(0.0f, 1.0f, "_FirstBlendValue");
                } else {
                    SetCardSizeImmediate(desiredSize);
                }
                break;
            case CardSize.MID:
                if(desiredSize == CardSize.CLOSE)
                {
                    LerpShaderValue(1.0f, 0.0f, "_FirstBlendValue");
                }else{
                    LerpShaderValue(0.0f, 1.0f, "_SecondBlendValue");
                }
                break;
            case CardSize.FAR:
                if(desiredSize == CardSize.MID)
                {
                    LerpShaderValue(1.0f, 0.0f, "_SecondBlendValue");
                } else {
                    SetCardSizeImmediate(desiredSize);
                }
                break;
        }
        // Set as soon as the transition starts, so later UpdateCardSize calls compare against the
        // target and not against the value still being blended.
        currentSize = desiredSize;
        
    }

    /// <summary>
    /// The first call picks x in ±0.0015 and z in ±0.003 with a period of 2.5 to 3 s. Later calls
    /// only reverse the velocity, so the card moves out and back by the same distance.
    /// </summary>
    protected void UpdateDrift()
    {
        if(cardDriftVelocity == Vector3.zero)
        {
            cardDriftVelocity = new Vector3(UnityEngine.Random.Range(-0.0015f, 0.0015f), 0.0f, UnityEngine.Random.Range(-0.003f, 0.003f));
            cardDriftTime = UnityEngine.Random.Range(2.5f, 3.0f);
        }
        else
        {
            cardDriftVelocity = cardDriftVelocity * -1.0f;
        }

        cardDriftTimer = cardDriftTime;
    }

    /// <summary>
    /// Follows the same pattern as UpdateDrift, with ±0.005 on x and z.
    /// </summary>
    protected void UpdateRotation()
    {
        if(cardRotationVelocity == Vector3.zero)
        {
            cardRotationVelocity = new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0.0f, UnityEngine.Random.Range(-0.005f, 0.005f));
            cardRotationTime = UnityEngine.Random.Range(2.5f, 3.0f);
        }
        else
        {
            cardRotationVelocity = cardRotationVelocity * -1.0f;
        }

        cardRotationTimer = cardRotationTime;
    }

    /// <summary>
    /// Has to run before Start or Update, which use cardGame and the material copies created here.
    /// </summary>
    public void Setup(Value _value, Suit _suit, CardGame _cardGame)
    {
        value = _value;
        suit = _suit;
        displayValue = (int)value;
        if(cardMeshFilter == null)
        {
            if(IsFaceCard())
            {
                // Each card gets its own material copies because texture offsets and blend values
                // are set per card. Mesh-based cards share the opaque array material, since their
                // face lives in the UVs, and fade their own copy of the transparent one.
                cardSizeMaterial = new Material(faceCardMaterials[((int)suit)]);
                opaqueCardSizeMaterial = new Material(opaqueFaceCardMaterials[((int)suit)]);
            }else{
                cardSizeMaterial = new Material(suitMaterials[((int)suit)]);
                opaqueCardSizeMaterial = new Material(opaqueSuitMaterials[((int)suit)]);            }
        } else {
            cardSizeMaterial = new Material(suitMaterials[((int)suit)]);
            opaqueCardSizeMaterial = opaqueSuitMaterials[((int)suit)];
        }

        cardGame = _cardGame;
        faceUp = false;
        // Slot 1 is kept as the transparent back material; AdjustAlpha fades it, and
        // SetTransparentMaterials installs it for cards drawn with materials.
        if(cardMeshRenderer.materials.Length > 1)
        {
            backMaterial = cardMeshRenderer.materials[1];
        }
        // Applies the face and installs the opaque material set, so a new card renders opaque.
        SetOpaqueMaterials();
    }

    public void SetDeckLocation()
    {
        deckLocation = this.transform.position;
    }

    public void SetStackPosition(Vector3 location, Quaternion rot)
    {
        stackLocation = location;
        stackRotation = rot;
    }

    public Vector3 GetStackPosition()
    {
        return stackLocation;
    }

    public Quaternion GetStackRotation()
    {
        return stackRotation;
    }

    public Vector3 GetDeckLocation()
    {
        return deckLocation;
    }

    /// <summary>
    /// True when the given card is exactly one lower; for example, this Five and card Four. With
    /// wrap, this Ace and card King also count.
    /// </summary>
    public bool IsCardNextInSequenceDown(Card card, bool wrap = false)
    {
        if(wrap && value ==  Value.Ace && card.value == Value.King)
        {
            return true;
        }
        return ((int)value - 1) == ((int)card.GetValue());
    }

    /// <summary>
    /// True when the given card is exactly one higher; with wrap, King followed by Ace also counts.
    /// </summary>
    public bool IsCardNextInSequenceUp(Card card, bool wrap = false)
    {
        if(wrap && value ==  Value.King && card.value == Value.Ace)
        {
            return true;
        }
        return ((int)value + 1) == ((int)card.GetValue());
    }    
    public bool IsFaceUp()
    {
        return faceUp;
    }

    /// <summary>
    /// Toggles the card and orients it at once, with no animation.
    /// </summary>
    public void Flip()
    {
        faceUp = !faceUp;
        UpdateFlip();
    }

    /// <summary>
    /// Only rotates the flip root; faceUp is left unchanged.
    /// </summary>
    public void FlipDown()
    {
        cardFlipRoot.transform.localRotation = Quaternion.Euler(new Vector3(180.0f, 0.0f, 0.0f));
    }

    /// <summary>
    /// Does nothing if the card is already face up. While another animation is playing, the card
    /// flips at once instead of starting the delayed animated flip.
    /// </summary>
    public void StartFlipAnimation()
    {
        if (faceUp)
        {
            return;
        }
        if (IsAnimating == false)
        {
            StartCoroutine("StartFlipCo");
        }
        else
        {
            Flip();
        }

    }

    /// <summary>
    /// Stops only the 0.5 s delay before the flip starts; once isFlipping is set, Update finishes
    /// the flip anyway. The string form matches how StartFlipAnimation starts the coroutine.
    /// </summary>
    public void KillFlip()
    {
        StopCoroutine("StartFlipCo");
    }  
    /// <summary>
    /// After a 0.5 s delay, the face texture is set before the rotation begins, so the face is
    /// already correct when it turns into view.
    /// </summary>
    IEnumerator StartFlipCo()
    {
        yield return new WaitForSeconds(0.5f);
	    if(cardMeshFilter == null)
	    {
        	SetCardFace();
	    }
        isFlipping = true;
        curFlipAngle = 0.0f;
    }

    /// <summary>
    /// Three paths: animated face cards go to SetupFaceCard, mesh cards shift their UVs once, and
    /// other cards set texture offsets into the atlas.
    /// </summary>
    protected void SetCardFace()
    {
        if(IsFaceCard() && cardMeshFilter == null)
        {
            SetupFaceCard();
            return;
        }
        if(cardMeshFilter != null)
        {
            if(hasBeenSetUp)
            {
                return;
            }
            // The atlas is 5 cells wide. u shifts by (index % 5) * 0.2; v shifts by 0 for indices
            // 0 to 4, 0.666 for 5 to 9 and 0.333 from 10 up. For a Seven (index 6), that is (0.2,
            // 0.666). The shift adds to the existing UVs, so hasBeenSetUp prevents a second
            // application, and the mesh needs at least 44 UVs.
            int index = (int)value;
            float uIndex = index % 5f;
            float vIndex = 0.0f;
            if(index > 4)
            {
                if(index < 10)
                {
                    vIndex = 0.666f;
                } else
                {
                    vIndex = 0.333f;
                }
            }
            float xDelta = uIndex * 0.2f;
            Vector2 delta = new Vector2(xDelta, vIndex);
            Mesh mesh = cardMeshFilter.mesh;
            Vector2[] uvs = mesh.uv;
            for(int i = 0; i < 44; i++)
            {
                uvs[i].x += delta.x;
                uvs[i].y += delta.y;
            }
            cardMeshFilter.mesh.uv= uvs;
            hasBeenSetUp = true;
        } else {
            // The row uses integer division. For a Seven (index 6), row = 1 and column = 1, giving
            // an offset of (0.2 + 0.002, 0.333 + 0.010). A tiling of 0.19 by 0.32 is slightly
            // smaller than one 0.2 by 0.333 cell.
            int index = (int)value;
            
            float row = index / 5;
            float column = index % 5f;;
            
            Vector2 offset = new Vector2(column * (1f/5f), (2f - row) * (1f/3f));
            offset.x += 0.002f;
            offset.y += 0.010f;

            Vector2 tilingScale = new Vector2(0.19f, 0.32f);

            cardMeshRenderer.materials[0].mainTextureOffset = offset;
            opaqueCardSizeMaterial.mainTextureOffset = offset;
            opaqueCardSizeMaterial.mainTextureScale = tilingScale;
            cardSizeMaterial.mainTextureOffset = offset;
	        cardSizeMaterial.mainTextureScale = tilingScale;
        }        
    }

    /// <summary>
    /// Called during a flip, it ends the flip face up. It then orients the card for faceUp, and a
    /// face-up card drops its back highlight.
    /// </summary>
    public void UpdateFlip()
    {
        if (isFlipping == true)
        {
            isFlipping = false;
            faceUp = true;
            cardFlipRoot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
        if (faceUp == true)
        {
            if(cardMeshFilter == null)
            {
                SetCardFace();
            }
            cardFlipRoot.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
            RemoveBackHighlight();
        }
        else
        {
            cardFlipRoot.transform.localRotation = Quaternion.Euler(new Vector3(180.0f, 0.0f, 0.0f));
        }
    }

    public Value GetValue()
    {
        return value;
    }

    public Suit GetSuit()
    {
        return suit;
    }

    public CardColor GetColor()
    {
        if (suit == Suit.Heart || suit == Suit.Diamond)
        {
            return CardColor.Red;
        }
        return CardColor.Black;
    }

    public CardStack GetCardStack()
    {
        return parentStack;
    }

    public void SetCardStack(CardStack stack)
    {
        parentStack = stack;
    }

    /// <summary>
    /// Ignored while another animation is playing; the game decides what selecting this card means.
    /// </summary>
    public void Select()
    {
        if (IsAnimating == true)
        {
            return;
        }
        cardGame.SelectCard(this);
        InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
    }

    public void Deselect()
    {        cardGame.DeselectCard(this);
    }
    /// <summary>
    /// Selected and DeselectCard only set the flag and repaint; the selected look takes priority
    /// over the highlighted one.
    /// </summary>
    public void Selected()
    {
        selected = true;
        UpdateColor();
    }

    public void DeselectCard()
    {
        selected = false;
        UpdateColor();
    }

    public void Hightlight()
    {
        highlighted = true;
        UpdateColor();
    }

    public void RemoveHighlight()
    {
        highlighted = false;
        UpdateColor();
    }

    /// <summary>
    /// Only cards drawn with materials tint slot 0; every card shows the back-highlight sprite.
    /// </summary>
    public void HighlightBack()
    {
        if(cardMeshFilter == null)
	    {
        	cardMeshRenderer.materials[0].color = selectColor;
	    }
        deckHighlightSprite.SetActive(true);
    }
    
    public void RemoveBackHighlight()
    {   
        if(cardMeshFilter == null)
	    {
        	cardMeshRenderer.materials[0].color = Color.white;
	    }
        deckHighlightSprite.SetActive(false);
    }

    /// <summary>
    /// Order of priority: a flip in progress clears every tint and sprite, then selected, then
    /// highlighted, then plain. Mesh cards change only the sprites.
    /// </summary>
    private void UpdateColor()
    {        if (isFlipping)
        {            if(cardMeshFilter == null)
	        {
            	cardMeshRenderer.materials[1].color = Color.white;
	        }
            highlightSprite.SetActive(false);
            selectSprite.SetActive(false);
            return;
        }
        if (selected)
        {
	        if(cardMeshFilter == null)
	        {
            	cardMeshRenderer.materials[1].color = selectColor;
	        }
            selectSprite.SetActive(true);
            highlightSprite.SetActive(false);
        }
        else if (highlighted)
        {
	        if(cardMeshFilter == null)
	        {
            	cardMeshRenderer.materials[1].color = highlightColor;
	        }
            highlightSprite.SetActive(true);
            selectSprite.SetActive(false);
        }
        else
        {
	        if(cardMeshFilter == null)
	        {
            	cardMeshRenderer.materials[1].color = Color.white;
	        }
            highlightSprite.SetActive(false);
            selectSprite.SetActive(false);
        }        
    }

    /// <summary>
    /// Ignored while another animation is playing. With nothing selected, the cursor shows
    /// interaction; with a selection, it shows a move if this card is a valid target and
    /// unavailable if not.
    /// </summary>
    public void LookOn()
    {
        if (IsAnimating == true)
        {
            return;
        }
        lookedOn = true;
        cardGame.MouseCardHighlighted(this);

        if (parentStack == null)
        {
            InputHandler.Instance.SetCursor(InputHandler.CursorType.NewCard);
        }

        if (cardGame.HasSelection() == false)
        {
            InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
        }
        else
        {
            if (cardGame.IsValidTarget(this) == true)
            {
                InputHandler.Instance.SetCursor(InputHandler.CursorType.MoveCard);
            }
            else
            {
                InputHandler.Instance.SetCursor(InputHandler.CursorType.Unavailable);

            }
        }
    }
    
    public void LookOff()
    {
        lookedOn = false;
        cardGame.MouseCardLookOff(this);
    }

    public void ShowTrail()
    {
        trailEffect.SetActive(true);
    }

    public void HideTrail()
    {
        trailEffect.SetActive(false);
    }

    /// <summary>
    /// The integer Random.Range excludes its maximum, so the idle index is 1 to 5.
    /// </summary>
    public void PlayAnimation()
    {
        if (IsAnimating == true)
        {
            return;
        }
        int idleIndex = UnityEngine.Random.Range(1, 6);
        this.cardAnimator.SetInteger("idleAnimIndex", idleIndex);
        this.cardAnimator.SetTrigger("startIdle");
    }

    public void KillAnimation()
    {
        this.cardAnimator.SetTrigger("killAnim");
    }

    /// <summary>
    /// The start alpha is applied immediately so the first frame matches. iTween then calls
    /// AdjustAlpha on each update and FinishAlphaTween at the end by name, so renaming either
    /// method stops the tween from reaching them.
    /// </summary>
    public void AlphaTween(float animationTime, float start, float end)
    {
        AdjustAlpha(start);
        iTween.ValueTo(gameObject, iTween.Hash("from", start, "to", end, "time", animationTime,
		    "onupdatetarget", this.gameObject, "onupdate", "AdjustAlpha", "oncompletetarget",
		    this.gameObject, "oncomplete", "FinishAlphaTween"));
    }

    /// <summary>
    /// Skipped during auto-solve. The transparent set is installed and the mesh object is activated
    /// before the alpha rises from 0.
    /// </summary>
    public void FadeIn(float time)
    {
        if(cardGame.AutoSolve == false)
        {
            SetTransparentMaterials();
            cardMeshRenderer.gameObject.SetActive(true);
            AlphaTween(time, 0.0f, 1.0f);
        }
    }

    public void FadeOut(float time)
    {
        if(cardGame.AutoSolve == false)
        {
            SetTransparentMaterials();
            AlphaTween(time, 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// After a fade in, the alpha is above 0 and the opaque set returns. After a fade out it is 0,
    /// so the card stays transparent and invisible.
    /// </summary>
    public void FinishAlphaTween()
    {
        if(cardSizeMaterial.GetColor("_Color").a > 0.0f)
        {
            SetOpaqueMaterials();
        }
    }

    /// <summary>
    /// Only an alpha of exactly 1 installs the opaque set; any other value installs the transparent
    /// one. The alpha is written to cardSizeMaterial, and for cards drawn with materials also to
    /// backMaterial.
    /// </summary>
    public void AdjustAlpha(float newAlpha)
    {
        if(cardGame.AutoSolve == true)
        {
            return;
        }
        if(newAlpha == 1)
        {
            cardMeshRenderer.gameObject.SetActive(true);
            SetOpaqueMaterials();    
        } else
        {
            SetTransparentMaterials();
        }
        Color alphaChange = cardSizeMaterial.GetColor ("_Color");
        alphaChange = new Color (alphaChange.r, alphaChange.g, alphaChange.b, newAlpha);
        cardSizeMaterial.SetColor ("_Color", alphaChange);
        if(cardMeshFilter == null)
        {
            alphaChange = backMaterial.color;
            alphaChange = new Color (alphaChange.r, alphaChange.g, alphaChange.b, newAlpha);
            backMaterial.color = alphaChange;
        }
    }

    /// <summary>
    /// Clears the selection and highlight look before the end animation plays; EndEndAnimation
    /// resets the bool.
    /// </summary>
    public void StartEndAnimation()
    {
        selected = false;
        highlighted = false;
        UpdateColor();
        RemoveBackHighlight();

        cardAnimator.SetBool("endAnimation", true);
    }

    /// <summary>
    /// The random bounce index is 0 to 3, and the card fades out over 2 s while it bounces.
    /// </summary>
    public void StartEndAnimation2()
    {
        selected = false;
        highlighted = false;
        UpdateColor();
        RemoveBackHighlight();

        int bounceIndex = UnityEngine.Random.Range(0, 4);
        cardAnimator.SetInteger("bounceIndex", bounceIndex);
        cardAnimator.SetTrigger("endAnimation2");
        //hide card now
        FadeOut(2.0f);
    }

    /// <summary>
    /// Hides the card at once: alpha 0, then the mesh object is deactivated. EndEndAnimation
    /// activates it again.
    /// </summary>
    public void StartStackEndAnimation()
    {
        selected = false;
        highlighted = false;
        UpdateColor();
        RemoveBackHighlight();
        AdjustAlpha(0.0f);
        cardMeshRenderer.gameObject.SetActive(false);
    }

    public void EndEndAnimation()
    {
        cardMeshRenderer.gameObject.SetActive(true);
        cardAnimator.SetBool("endAnimation", false);
        cardAnimator.SetTrigger("killAnim");
    }

    /// <summary>
    /// Sets the primary cell and a secondary cell for the shader to blend toward. The secondary
    /// cell is the next frame in the current direction, clamped to this card's range. The table
    /// index is suit * 3 + (value - 10): Heart (2) Queen (11) gives 7, a range of 3 to 5. Frame 7
    /// maps to row 2 - 1 = 1 and column 2, an offset of (0.402, 0.343).
    /// </summary>
    public void SetFaceCardOffset()
    {
        int row = 2 - (int)(Mathf.Floor((float)currentFaceFrame / 5.0f));
        int column =  currentFaceFrame % 5;

        Vector2 offset = new Vector2(column * (1f/5f), row * (1f/3f));
        offset.x += 0.002f;
        offset.y += 0.010f;
        cardMeshRenderer.materials[0].mainTextureOffset = offset;
        cardSizeMaterial.mainTextureOffset = offset;
	    opaqueCardSizeMaterial.mainTextureOffset = offset;
        int secondaryFrame = currentFaceFrame + faceDirection;
        if(secondaryFrame > FaceAnimationEnds[((int)suit)* 3 +((int)value-10)])
        {
            secondaryFrame = FaceAnimationEnds[((int)suit)* 3 +((int)value-10)];
        }
        else if(secondaryFrame < FaceAnimationStarts[((int)suit)* 3 +((int)value-10)])
        {
            secondaryFrame = FaceAnimationStarts[((int)suit)* 3 +((int)value-10)];
        }
        row = 2 - (int)(Mathf.Floor((float)secondaryFrame / 5.0f));
        column = secondaryFrame % 5;
        offset = new Vector2(column * (1f/5f), row * (1f/3f));
        offset.x += 0.002f;
        offset.y += 0.010f;
        cardMeshRenderer.materials[0].SetTextureOffset("_SecondaryTex", offset);
        cardSizeMaterial.SetTextureOffset("_SecondaryTex",offset);
	    opaqueCardSizeMaterial.SetTextureOffset("_SecondaryTex",offset);
    }

    /// <summary>
    /// Three entries per suit, for Jack, Queen and King, giving each face card's first atlas frame;
    /// only valid for values 10 to 12.
    /// </summary>
    private int[] FaceAnimationStarts = new int[12] {
        0, 3, 5,
        0, 3, 6,
        0, 3, 6,
        0, 3, 7
    };

    /// <summary>
    /// The last atlas frame of each face card's loop, indexed the same way as FaceAnimationStarts.
    /// </summary>
    private int[] FaceAnimationEnds = new int[12] {
        2, 4, 7,
        2, 5, 8,
        2, 5, 8,
        2, 6, 9
    };

    private int faceDirection = 1;
    /// <summary>
    /// Restarts the loop on the first frame with no blend and moving forward, so the animation
    /// begins right away.
    /// </summary>
    private void SetupFaceCard()
    {
        currentFaceFrame = FaceAnimationStarts[((int)suit)* 3 +((int)value-10)];
        SetFaceCardOffset();
        SetFaceFrameBlendFactor(0.0f);
        faceAnimateTimer = 0.0f;
        faceDirection = 1;
        isFaceAnimating = true;
    }

    /// <summary>
    /// Ping-pongs through the frames: forward to the end, back to the start, then stop and rest.
    /// Heart Queen runs 3, 4, 5, 4, 3 and then pauses for faceChillTime.
    /// </summary>
    private void AdvanceFaceFrame()
    {
        currentFaceFrame += faceDirection;
        if(faceDirection > 0 &&
             currentFaceFrame == FaceAnimationEnds[((int)suit)* 3 +((int)value-10)])
        {
            faceDirection = -1;//TURN AROUND
            
        } else if(faceDirection < 0 &&
             currentFaceFrame == FaceAnimationStarts[((int)suit)* 3 +((int)value-10)])
        {   
            faceDirection = 1;//TURN AROUND
            isFaceAnimating = false;
        }
        SetFaceCardOffset();
        SetFaceFrameBlendFactor(0.0f);
    }


    /// <summary>
    /// For face cards, _FirstBlendValue blends between animation frames rather than sizes, which is
    /// why the size code skips face cards.
    /// </summary>
    private void SetFaceFrameBlendFactor(float f)
    {
        cardMeshRenderer.materials[0].SetFloat("_FirstBlendValue", f);
        cardSizeMaterial.SetFloat("_FirstBlendValue", f);
        opaqueCardSizeMaterial.SetFloat("_FirstBlendValue", f);
    }

    /// <summary>
    /// True for Jack, Queen and King (10 to 12); the Length sentinel (13) also passes.
    /// </summary>
    public bool IsFaceCard()
    {
        if((int)value > 9)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the live blend values from slot 0 into the material about to be installed, so
    /// swapping between the opaque and transparent sets does not jump the size or the face frame.
    /// </summary>
    private void TransferProperties(Material m)
    {
        if (!IsFaceCard())
        {
            m.SetFloat("_SecondBlendValue", cardMeshRenderer.materials[0].GetFloat("_SecondBlendValue"));
            m.SetFloat("_FirstBlendValue",  cardMeshRenderer.materials[0].GetFloat("_FirstBlendValue"));
		    Vector2 tilingScale = new Vector2(0.19f, 0.32f);
		    m.SetTextureScale("_SecondaryTex", tilingScale);
        m.SetTextureScale("_TertiaryTex", tilingScale);
        }
        else
        {
            m.SetFloat("_FirstBlendValue", cardMeshRenderer.materials[0].GetFloat("_FirstBlendValue"));
        }
    }

    /// <summary>
    /// Refreshes the face first, then installs the opaque face and back materials. Mesh cards get a
    /// single material at full texture scale, because their UVs already select the cell.
    /// </summary>
    private void SetOpaqueMaterials()
    {
        if(!IsFaceCard() || cardMeshFilter != null)
        {
            SetCardFace();
        }        
        else if(cardMeshFilter == null)
        {
            SetFaceCardOffset();
        }

	    if(cardMeshFilter == null)
	    {
	    	TransferProperties(opaqueCardSizeMaterial);
            cardMeshRenderer.materials = new Material[] {opaqueCardSizeMaterial, opaqueBackMaterial};
	    }
	    else
	    {
		    opaqueCardSizeMaterial.SetTextureScale("_MainTex", new Vector2(1f, 1f));
		    cardMeshRenderer.material = opaqueCardSizeMaterial;
	    }
    }


    /// <summary>
    /// The transparent counterpart of SetOpaqueMaterials, using cardSizeMaterial and the back
    /// material saved in Setup.
    /// </summary>
    private void SetTransparentMaterials()
    {
        if(!IsFaceCard() || cardMeshFilter != null)
        {
            SetCardFace();
        }        
        else if(cardMeshFilter == null)
        {
            SetFaceCardOffset();
        }
	    if(cardMeshFilter == null)
	    {
	    	TransferProperties(cardSizeMaterial);
		    cardMeshRenderer.materials = new Material[]{cardSizeMaterial, backMaterial};
	    }
        else
        {
            cardSizeMaterial.SetTextureScale("_MainTex", new Vector2(1f, 1f));
            cardMeshRenderer.material = cardSizeMaterial;
        }
    }
}
