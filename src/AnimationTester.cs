/*
 * An inspector-driven test harness for the completion animations. When active, it disables the
 * Game component in Awake; in Start it turns on tweened card moves, prepares test state and starts
 * Complete with the chosen animation type and sub-type. ArchimedeanSpiralAnimator reads its
 * settings through _instance.
 */
using System;
using UnityEngine;

public class AnimationTester : MonoBehaviour
{
    public static AnimationTester _instance;
    #region 公共
    public bool active;
    public AnimatorCtrl.Type animationtype;
    public float angleSpeed;
    #endregion

    #region CircleArg
    public CircleAnimator.Type circleType;

    public Vector2 center;

    public int circleCout1;

    public float deltaradiu1;

    public float minRadius1;

    public float maxRadius1;

    public float radius1;

    #endregion

    #region FourCircle
    public FourCircleAnimator.Type type;

    public Vector2[] centers;

    public int circleCout2;

    public float deltaradiu2;

    public float minRadius2;

    public float maxRadius2;

    public float radius2;

    #endregion

    #region Archimedean
    /// <summary>
    /// These are copied by ArchimedeanSpiralAnimator.Init, so _instance must be set before that
    /// animator is constructed.
    /// </summary>
    public float radius3;

    public int time = 5;

    public float deltaTime = 0.5f;

    public WrapMode mode = WrapMode.Loop;
    #endregion

    private void Awake()
    {

        _instance = this;
        if (active)
        {
            Game.instance.enabled = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (!active)
        {
            return;
        }

        Game.cardTweenMove = true;
        Game.instance.TestAnimationInit();

        if (animationtype == AnimatorCtrl.Type.Circle)
        {
            Game.instance.Complete((int)animationtype, (int)circleType);
        }
        else if (animationtype == AnimatorCtrl.Type.FourCircle)
        {
            Game.instance.Complete((int)animationtype, (int)type);
        }
        else
        {
            // Types other than Circle and FourCircle take no sub-type, so 0 is passed.
            Game.instance.Complete((int)animationtype, 0);
        }
    }
}
