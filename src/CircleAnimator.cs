/*
 * Animates a ring of count cards: OnStart lays them out evenly on a circle around center, then
 * each OnAnimator frame turns the controller's parent, and for the self-rotating types each card
 * too, by a time-based angle while the radius swings between minRadius and maxRadius. Tuning
 * values are copied once from AnimationTester._instance at construction. The animation runs until
 * circleCount full turns have built up, then moves the controller to its End state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CircleAnimator : BaseAnimator
{
    private Type type;
    private int count;

    public Vector2 center;

    private float totalangle;
    private float deltaAngle;

    private int circleCount = 3;

    private float angleSpeed = 120f;
    public float deltaradiu;
    public float radius = 50f;
    public float minRadius;
    public float maxRadius;
    private bool larger = false;
    private Vector3 dirction;
    public enum Type
    {
        RotateAroundLocal,
        RotateAroundWorld,
        RotateSelf1,
        RotateSelf2,
        None,
    }

    public CircleAnimator(Type type, int count, Vector2 center)
    {
        this.type = type;
        this.count = count;
        this.center = center;

        // Init must run after count is assigned, because it sizes transInfoLists from it.
        Init();
    }

     void Init()
    {
        transInfoLists = new TransInfo[count];
        circleCount = AnimationTester._instance.circleCout1;
        angleSpeed = AnimationTester._instance.angleSpeed;

        totalangle = 0f;
        radius = AnimationTester._instance.radius1;
        deltaradiu = AnimationTester._instance.deltaradiu1;
         minRadius = AnimationTester._instance.minRadius1;
         maxRadius = AnimationTester._instance.maxRadius1;
         

    }
   
    public override void OnStart(AnimatorCtrl ctrl)
    {

        // Even spacing: with count 4 the step is 90 degrees, so card 0 sits at up rotated by -90,
        // which is (radius, 0) from center, and each later card sits a further 90 degrees
        // clockwise.
        deltaAngle = 360f / count;

        for (int i = 0; i < count; i++)
        {
            Vector2 dir = Quaternion.Euler(0, 0, -deltaAngle * (i + 1)) * Vector3.up;
            
            // RotateSelf2 flips the sign of the z rotation relative to the other types.
            if (type == Type.RotateSelf2)
            {
                transInfoLists[i] = new TransInfo(dir * radius+center, new Vector3(0, 180, deltaAngle*(i+1)));
            }
            else
            {
                transInfoLists[i] = new TransInfo(dir * radius+center, new Vector3(0, 180, -deltaAngle*(i+1)));
            }
        }

        ctrl.SetCardsPos();
    }
    void CalTransInfo(AnimatorCtrl ctrl)
    {
        // Radius moves by deltaradiu on each call; larger starts false, so it first shrinks and
        // flips direction once it reaches minRadius or maxRadius.
        radius += larger ? deltaradiu : -deltaradiu;
        if(radius <= minRadius)
        {
            larger = true;
        }
        if(radius >= maxRadius)
        {
            larger = false;
        }
        switch (type)
        {
     
            // This empty label shares the RotateAroundWorld body.
            case Type.RotateAroundLocal:
                
            case Type.RotateAroundWorld:

                for (int i = 0; i < count; i++)
                {

                    // Each card is placed along its own local up axis, so its rotation sets the
                    // direction and radius sets the distance from center.
                    ctrl.cards[i].transform.localPosition =  ctrl.cards[i].transform.localRotation * Vector3.up * radius+(Vector3)center;
                }
                break;
            case Type.RotateSelf1:
                
            case Type.RotateSelf2:
                for (int i = 0; i < count; i++)
                {

                 
                    // Keeps each card's current direction from the local origin and only rescales
                    // its distance to radius.
                    dirction = ctrl.cards[i].transform.localPosition.normalized;

                    ctrl.cards[i].transform.localPosition = dirction * radius;
                }
                break;
        }
    }

    public override void OnAnimator(AnimatorCtrl ctrl)
    {
        
        // Clamps the last step so the rotation lands exactly on circleCount turns: with
        // circleCount 3 (1080 degrees), totalangle 1075 and a 10-degree frame step, deltaAngle
        // becomes 5.
        if (totalangle + angleSpeed * Time.deltaTime > circleCount * 360)
        {
            deltaAngle = circleCount * 360 - totalangle;
        }
        else
        {
            deltaAngle = angleSpeed * Time.deltaTime;
        }
        switch (type)
        {
            case Type.RotateAroundLocal:
                
                ctrl.parent.transform.Rotate(Vector3.forward, deltaAngle, Space.Self);
                CalTransInfo(ctrl);
               
             
                break;
            case Type.RotateAroundWorld:
                
                ctrl.parent.transform.RotateAround(center, Vector3.forward, deltaAngle);
                CalTransInfo(ctrl);
             

                break;
            case Type.RotateSelf1:
            case Type.RotateSelf2:
                ctrl.parent.transform.Rotate(Vector3.forward, deltaAngle, Space.Self);
                for (int i = 0; i < count; i++)
                {
                    // Each card turns by the same angle as the parent.
                    ctrl.cards[i].transform.Rotate(Vector3.forward, deltaAngle);
                }
                CalTransInfo(ctrl);
                break;
        }
        // Moves the last child to the front every frame, cycling the sibling order of the parent's
        // children.
        ctrl.parent.transform.GetChild(ctrl.parent.transform.childCount - 1).SetAsFirstSibling();
        // totalangle grows by the unclamped step; once it passes circleCount*360 the controller
        // switches to End.
        if ((totalangle += angleSpeed * Time.deltaTime) > circleCount * 360)
        {
            ctrl.SetState(AnimatorCtrl.State.End);
        }
    }
    public override void OnEnd(AnimatorCtrl ctrl)
    {
        base.OnEnd(ctrl);
    }
}
