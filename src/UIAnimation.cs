/*
 * Animation type that adds nothing to BaseUIAnimation, except that completion skips the base
 * OnComplete.
 */
using UnityEngine;

public class UIAnimation : BaseUIAnimation {
    public UIAnimation(GameObject target): base(target) {
	
	}
	
	public override void OnStart() {
		base.OnStart();
	}
    public override void OnUpdate()
    {
        base.OnUpdate();
    }
	
	 public override void OnComplete() {
	  
	 }
}
