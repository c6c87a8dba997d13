/*
 * Implements a Unity UI playing card that is placed, moved, flipped and faded by other game code.
 * init stores value and suit, picks suit sprites from Game.instance and a number sprite from
 * Global.instance.nums, then parks the card under the deal position. The anchor-taking setPos
 * either snaps the card into place or, when Game.cardTweenMove is set, reparents it under the
 * moving-card layer and enables Update, which glides it to the target, returns it under its anchor
 * and runs the pending callback. setHidden shows the back or the face, optionally through the
 * OverTurn coroutine, and the fade methods act on every Graphic cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour {
    /// <summary>
    /// Only HEARTS to CLUBS (0 to 3) have cases in init and changeFaceImg, so a suit from 4 to 10
    /// gets no suit sprite there; odd suits (spades, clubs) are coloured black by the suit % 2 == 1
    /// test.
    /// </summary>
    public const int BLACK = 10;
    public const int RED = 9;
    public const int ANY = 8;
    public const int EXCEPTHEARTS = 7;
    public const int EXCEPTSPADES = 6;
    public const int EXCEPTDIAMONDS = 5;
    public const int EXCEPTCLUBS = 4;
    public const int CLUBS = 3;
    public const int DIAMONDS = 2;
    public const int SPADES = 1;
    public const int HEARTS = 0;
    /// <summary>
    /// Values run 1 to 13 and index Global.instance.nums as value - 1, so ACE uses nums[0] and KING
    /// uses nums[12].
    /// </summary>
    public const int ACE = 1;
    public const int JACK = 11;
    public const int QUEEN = 12;
    public const int KING = 13;
    public Image bigSuitImg;
    public Image smallSuitImg;
    public Text valueText;
    public Image valueImage;
    private int value;
    private int suit;
    private Transform sprite;
    private Image bgImg;
    private Transform trans;
    private RectTransform rectTrans;
    private Action moveEndCallback;
    private CardState curstate;
    private int delayTime;
    private Graphic[] gcs;
    private bool hidden = true;
    private CardAnchor anchor;

    /// <summary>
    /// Target position in the anchor's local space; curPos is the same target in whatever parent
    /// the card currently has.
    /// </summary>
    private Vector2 initPos;
    private int cardIdx = -1;

    private Vector2 curPos;
    private int setPosTimes;
    public float moveSpeed = 20f;
    public float boundRate = 0.1f;
    private Vector2 pos;
    /// <summary>
    /// Set for Row anchors so the card gives one scale shake when its move ends.
    /// </summary>
    private bool isBound;
   

    public enum CardState {
        Idle,
        Moving,
        Turning,

    }

    public bool IsMoving {
        get {
            return curstate == CardState.Moving;
        }

    }

    /// <summary>
    /// Child 0 holds the face content and stays inactive while the back shows; the component starts
    /// disabled so Update runs only while a tweened move is in progress.
    /// </summary>
    void Awake() {
        trans = transform;
        rectTrans = GetComponent<RectTransform>();
        sprite = trans.GetChild(0);
        gcs = trans.GetComponentsInChildren<Graphic>();
        sprite.gameObject.SetActive(false);
        bgImg = trans.GetComponent<Image>();
        bgImg.sprite = Game.instance.cardBackSprite;
        hidden = true;
        curstate = CardState.Idle;
        enabled = false;
    }


    /// <summary>
    /// Each frame closes a fixed fraction of the gap: with moveSpeed 20 at 60 fps the factor is
    /// about 0.33, so a 300-unit gap shrinks to about 200 and then 133.
    /// </summary>
    void Update() {
        pos = trans.localPosition;
        // The move counts as finished once both axes are within 6 units.
        if (Mathf.Abs(pos.x - curPos.x) > 6 || Mathf.Abs(pos.y - curPos.y) > 6) {
            trans.localPosition = Vector2.Lerp(pos, curPos, Time.deltaTime * moveSpeed);
        }
        else {
            enabled = false;
            SetState(CardState.Idle);
            // curPos was in moving-layer space, so after reparenting under the anchor the card is
            // snapped to initPos, the anchor-local target.
            if (anchor != null && trans.parent != anchor.getTrans()) {
                 setParent(anchor.getTrans());
                 trans.localPosition = initPos;
                 curPos = initPos;
            }
            OnMoveEndCallBack();
        }
    }

    /// <summary>
    /// The shake runs before the callback, and the callback is cleared after it runs so it fires
    /// only once per move.
    /// </summary>
    private void OnMoveEndCallBack() {
        if (isBound) {
            Bound();
            isBound = false;
        }
        if (null == moveEndCallback) return;
        moveEndCallback();
        moveEndCallback = null;
    }


    public void init(int mValue, int mSuit) {
        this.value = mValue;
        this.suit = mSuit;
        // Names the object suit_value, e.g. "2_11" for the jack of diamonds.
        trans.name = suit + "_" + value;
        switch (mSuit) {
            case CLUBS:
                bigSuitImg.sprite = Game.instance.clubSprite;
                smallSuitImg.sprite = Game.instance.clubSprite;
                break;
            case DIAMONDS:
                bigSuitImg.sprite = Game.instance.diamondSprite;
                smallSuitImg.sprite = Game.instance.diamondSprite;
                break;
            case SPADES:
                bigSuitImg.sprite = Game.instance.spadeSprite;
                smallSuitImg.sprite = Game.instance.spadeSprite;
                break;
            case HEARTS:
                bigSuitImg.sprite = Game.instance.heartSprite;
                smallSuitImg.sprite = Game.instance.heartSprite;
                break;
        }
        valueImage.color = mSuit % 2 == 1 ? Game.instance.black : Game.instance.red;
        valueImage.sprite = Global.instance.nums[mValue-1];
        trans.SetParent(Game.instance.dealPosTrans);
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
    }

    public void setHidden(bool mHidden, bool turn = false) {
        // Repeated calls with the same state do nothing, so a face-down card is never re-flipped.
        if (hidden == mHidden) return;
        hidden = mHidden;
        if (mHidden) {
            // Stops a flip in progress so it cannot reveal the face after the card is hidden
            // again.
            StopCoroutine("OverTurn");
            trans.localRotation = Quaternion.identity;
            sprite.gameObject.SetActive(false);
            bgImg.sprite = Game.instance.cardBackSprite;
        }
        else {
            if (turn) {
                StartCoroutine("OverTurn");
            }
            else {
                trans.localRotation = Quaternion.Euler(0, 180, 0);
                sprite.gameObject.SetActive(true);
                bgImg.sprite = Game.instance.cardFaceSprite;
            }
        }
        
    }


    /// <summary>
    /// Spins at 720 degrees per second, so each half turn takes about 0.25 s; the face is swapped
    /// in at 90 degrees, when the card is edge-on, and the final line removes any overshoot past
    /// 180.
    /// </summary>
    IEnumerator OverTurn() {
        while (trans.localEulerAngles.y <= 90f) {
            trans.Rotate(0f, 720f * Time.deltaTime, 0f);
            yield return null;
        }
        sprite.gameObject.SetActive(true);
        bgImg.sprite = Game.instance.cardFaceSprite;
        while (trans.localEulerAngles.y <= 180f) {
            trans.Rotate(0f, 720f * Time.deltaTime, 0f);
            yield return null;
        }
        trans.localRotation = Quaternion.Euler(0, 180, 0);
    }

    public void Bound() {
        // Shakes scale by boundRate for 0.3 s through the Go tween library.
        Go.to(trans, 0.3f, new GoTweenConfig().shake(Vector3.one * boundRate, GoShakeType.Scale, 1, false));
    }


    /// <summary>
    /// Reuses the stored anchor and cardIdx, so an anchor must already have been set before this
    /// call.
    /// </summary>
    public void setPos(Vector2 pos, Action action, int delay = 0) {
        setPos(anchor,pos,cardIdx,action,delay);
    }


    public void setPos(CardAnchor cAnchor, Vector2 pos, int idx, Action action = null, int delay = 0) {
        cardIdx = idx;
        anchor = cAnchor;
        initPos = pos;
        curPos = pos;
        if (cAnchor.layoutType == CardAnchor.Type.Row) {
            isBound = true;
        }
        else {
            isBound = false;
        }
        if (Game.cardTweenMove) {
            setParent(Game.instance.movingCard.getTrans());
            trans.SetAsLastSibling();
            // Converts the anchor-local target to world space and then into moving-layer space,
            // because Update lerps localPosition under that parent.
            curPos = Game.instance.movingCard.getTrans().InverseTransformPoint(cAnchor.getTrans().TransformPoint(pos));
            delayTime = delay;
            setMoveEndCallback(action);
            SetState(CardState.Moving);
            enabled = true;
        }
        else {
            // Without tweening the card lands at once and the callback runs before this method
            // returns.
            delayTime = 0;
            setMoveEndCallback(action);
            setParent(cAnchor.getTrans());
            trans.localPosition = pos;
            OnMoveEndCallBack();
        }
    }

    public void setMoveEndCallback(Action callback) {
        moveEndCallback = callback;
    }

    /// <summary>
    /// Cancels any move and makes the given position both the resting and target point.
    /// </summary>
    public void setPos(Vector2 pos) {
        SetState(CardState.Idle);
        enabled = false;
        trans.localPosition = pos;
        initPos = pos;
        curPos = pos;
    }


    /// <summary>
    /// Offsets from initPos, not the current position, so repeated drags do not accumulate: initPos
    /// (0,-40) with delta (10,5) gives (10,-35).
    /// </summary>
    public void movePos(Vector2 deltaPos) {
        curPos = initPos + deltaPos;
        trans.localPosition = curPos;
    }

    public void setAnchor(CardAnchor cAnchor) {
        anchor = cAnchor;
    }

    public Vector2 getCurPos() {
        return curPos;
    }

    public bool getHidden() {
        return hidden;
    }

    public CardAnchor getAnchor() {
        return anchor;
    }


    public void changeBackImg(Sprite sprite) {
        // Face-up cards keep their face; setHidden(true) later uses Game.instance.cardBackSprite,
        // not this sprite.
        if (hidden) bgImg.sprite = sprite;     
    }


    public void changeFaceImg(Sprite face, Sprite club, Sprite diamond, Sprite spade, Sprite heart,Color black,Color red) {
        // Suit sprites and number colour change even while the card is hidden, since they are only
        // visible after a flip.
        if (!hidden) bgImg.sprite = face;
        switch (suit) {
            case CLUBS:
                bigSuitImg.sprite =club;
                smallSuitImg.sprite = club;
                break;
            case DIAMONDS:
                bigSuitImg.sprite = diamond;
                smallSuitImg.sprite = diamond;
                break;
            case SPADES:
                bigSuitImg.sprite = spade;
                smallSuitImg.sprite = spade;
                break;
            case HEARTS:
                bigSuitImg.sprite = heart;
                smallSuitImg.sprite = heart;
                break;
        }
        valueImage.color = suit % 2 == 1 ? black : red;
    }

    public void setParent(Transform parent) {
        trans.SetParent(parent);
        trans.localScale = Vector3.one;
        // Joining the anchor's transform lets Game reorder the anchor's children.
        if (anchor != null && parent != null && parent == anchor.getTrans()) {
            Game.instance.resetAnchorSibling(anchor);
          
        }
    }


    public Transform getTrans() {
        return trans;
    }

    public RectTransform getRectTrans() {
        return rectTrans;
    }

    public int getValue() {
        return value;
    }

    public int getSuit() {
        return suit;
    }

    /// <summary>
    /// reset() reparents again under dealPosTrans, which is where the card ends up.
    /// </summary>
    public void resetParent() {
        trans.SetParent(Game.instance.cardsParent);
        trans.localPosition = Vector3.zero;
        reset();
    }


    /// <summary>
    /// Returns the card to its face-down, unanchored state but leaves enabled and alpha untouched.
    /// </summary>
    public void reset() {
        bgImg.sprite = Game.instance.cardBackSprite;
        sprite.gameObject.SetActive(false);
        trans.SetParent(Game.instance.dealPosTrans);
        curPos = initPos = trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        curstate = CardState.Idle;
        moveEndCallback = null;
        hidden = true;
        anchor = null;
        
    }


    public void setCardIdx(int idx) {
        cardIdx = idx;
    }


    public void resetSibling() {
        // The expected sibling slot is cardIdx plus the anchor's offset, e.g. index 3 with offset
        // 1 gives slot 4.
        if (anchor != null && trans.parent == anchor.getTrans() &&
           trans.GetSiblingIndex() != cardIdx + anchor.extraSiblingIdx) {
            trans.SetSiblingIndex(cardIdx + anchor.extraSiblingIdx);
        }
    }


    public void resetActive(bool show) {
        gameObject.SetActive(show);
    }


    public void FadeOut(bool now) {
        if (now) {
            for (int i = 0; i < gcs.Length; i++) {
                gcs[i].canvasRenderer.SetAlpha(0);
            }
        }
        else {
            for (int i = 0; i < gcs.Length; i++) {
                // Fades over 0.6 s, ignoring Time.timeScale.
                gcs[i].CrossFadeAlpha(0, 0.6f, true);
            }
        }
    }

    public void SetAlpha(float a) {
        for (int i = 0; i < gcs.Length; i++) {
            gcs[i].canvasRenderer.SetAlpha(a);
        }
    }

    public void FadeIn(bool now) {
        if (now) {
            for (int i = 0; i < gcs.Length; i++) {
                gcs[i].canvasRenderer.SetAlpha(1);
            }
        }
        else {
            for (int i = 0; i < gcs.Length; i++) {
                gcs[i].CrossFadeAlpha(1, 0.6f, true);
            }
        }
    }

    public void setAcceptRaycast(bool accept) {
        // Only the background image takes raycasts, so this governs whether the card can be
        // clicked or dragged.
        bgImg.raycastTarget = accept;
    }

    public Vector2 getInitPos() {
        return initPos;
    }

    public void resetToInitPos() {
        // Snaps back without animation; with no anchor the card stays where it is.
        if (anchor != null && anchor.getTrans()!=null) {
            setParent(anchor.getTrans());
            setPos(initPos);
        }

    }

    public void SetState(CardState state) {
        curstate = state;
    }
}
