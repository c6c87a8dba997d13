/*
 * Animates a UI element with iTween. It starts with zero height, grows to full height when OnEnter
 * is called, and while selected it scales up by rate and can swap in selectSprite. Pointer events
 * drive selection through the shared EventSystem from Global: a press selects the object, and
 * releasing or leaving clears the selection. Moving the pointer back in while still pressed
 * selects it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler, ISelectHandler,IDeselectHandler {

	public Image image;
	public Sprite selectSprite;
	private Sprite preSprite;
	private EventSystem system;
	private bool isSelect;
	public float rate = 1.2f;
	private bool isButton = true;
	// Use this for initialization
	void Start () 
	{
		system = Global.system;
		// Zero height lets OnEnter grow the element in, and OnExit collapses it the same way.
		transform.localScale = new Vector3(1,0,1);
		if (image == null) {
			image = GetComponent<Image>();
		}
		isSelect = false;
	}

	public void OnEnter(GameObject  go,string callback)
	{
		// Runs over 0.2s even when timescale is zero, then iTween calls the callback method on go.
		iTween.ScaleTo (gameObject , iTween.Hash ("y" ,1f ,"time" ,0.2f ,"islocal" ,true ,"ignoretimescale",true
		                                          ,"oncompletetarget" ,go 
		                                         ,"oncomplete" ,callback));
	}

	public void OnExit()
	{
		transform.localScale = new Vector3(1,0,1);
		isSelect = false;
	}
	public void OnSelect(BaseEventData eventData)
	{
		if (!isButton) 
			return;
		if(selectSprite != null)
		{
			// Saves the current sprite so that OnDeselect can put it back.
			preSprite = image.sprite;
			image.sprite = selectSprite;
		}
		// With rate 1.2, the element scales to (1.2, 1.2, 1.2).
		iTween.ScaleTo (gameObject ,iTween.Hash ("scale" ,Vector3.one * rate ,"time" ,0.2f ,"ignoretimescale", true));
	}
	public void OnDeselect(BaseEventData eventData)
	{
		if (!isButton) 
			return;
		if (preSprite != null) {
			image.sprite = preSprite;
		}
		iTween.ScaleTo (gameObject ,iTween.Hash ("scale" ,Vector3.one ,"time" ,0.2f ,"ignoretimescale" ,true));
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (GetComponent<Button> ()!=null) {
			// This only reads interactable at press time, so the select effects follow the state
			// from the last press.
			isButton= GetComponent<Button>().interactable;
		}
		isSelect = true;
		system.SetSelectedGameObject (gameObject);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isSelect = false;
		system.SetSelectedGameObject (null);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		system.SetSelectedGameObject (null);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// isSelect stays true from press until release, so this reselects only during a drag back
		// in.
		if (isSelect) {
			system.SetSelectedGameObject(gameObject);
		}
	}
}
