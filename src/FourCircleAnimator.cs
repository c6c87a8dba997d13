using UnityEngine;

public class FourCircleAnimator : BaseAnimator
{
    private Type type;
    private int count;

    private Vector2[] centers;

    private float totalangle;
    private float deltaAngle;

    private int circleCount;

    private float angleSpeed;
    private float deltaradiu;
    private float radius;
    private float minRadius;
    private float maxRadius;
    private bool larger = false;
    public enum Type
    {
        // Each ring turns around its center.
        RotateAround,
        // The rings stay still and each card spins where it lies.
        RotateSelf,
    }

    public FourCircleAnimator(Type type, int count, Vector2[] centers)
    {
        this.type = type;
        this.count = count;
        this.centers = centers;

        Init();
    }

    void Init()
    {
        transInfoLists = new TransInfo[count];
        // AnimationTester._instance must exist before this animator is built.
        circleCount = AnimationTester._instance.circleCout2;
        angleSpeed = AnimationTester._instance.angleSpeed;

        totalangle = 0f;
        radius = AnimationTester._instance.radius2;
        deltaradiu = AnimationTester._instance.deltaradiu2;
        minRadius = AnimationTester._instance.minRadius2;
        maxRadius = AnimationTester._instance.maxRadius2;
    }

    public override void OnStart(AnimatorCtrl ctrl)
    {
        // AnimatorCtrl groups the cards by suit, so cards 13s to 13s+12 make ring s, one suit each.
        deltaAngle = 360f / 13;
        for (int i = 0; i < count; i++)
        {
            float angle = deltaAngle * (i % 13 + 1);
            transInfoLists[i] = new TransInfo(Place(i, angle), new Vector3(0, 180, -angle));
        }

        ctrl.SetCardsPos();
    }

    // Like CircleAnimator, a card lies along its own up direction, so it faces away from its
    // ring's center.
    Vector3 Place(int i, float angle)
    {
        return Quaternion.Euler(0, 180, -angle) * Vector3.up * radius + (Vector3)centers[i / 13];
    }

    public override void OnAnimator(AnimatorCtrl ctrl)
    {
        // The last step is clamped so the cards end exactly circleCount turns on, as they started.
        totalangle = Mathf.Min(totalangle + angleSpeed * Time.deltaTime, circleCount * 360);
        radius += larger ? deltaradiu : -deltaradiu;
        if (radius <= minRadius)
        {
            larger = true;
        }
        if (radius >= maxRadius)
        {
            larger = false;
        }
        // The parent is not rotated, since the four rings turn around four centers.
        for (int i = 0; i < count; i++)
        {
            float angle = deltaAngle * (i % 13 + 1);
            Transform trans = ctrl.cards[i].transform;
            trans.localPosition = Place(i, type == Type.RotateAround ? angle + totalangle : angle);
            trans.localRotation = Quaternion.Euler(0, 180, -angle - totalangle);
        }
        if (totalangle >= circleCount * 360)
        {
            ctrl.SetState(AnimatorCtrl.State.End);
        }
    }
}
