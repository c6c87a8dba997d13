/*
 * Drives an Animator through five states by writing each 动画状态 ordinal to its integer "State"
 * parameter. Show starts the 普通 and 进场 transitions; each public play method waits its own delay
 * through DelayInvoke before switching, and a negative delay or duration turns that animation off.
 * A press in 普通状态 plays 选中 for 选中动画时长 seconds and then returns to 普通. Animation events can call
 * the 所有…播放完毕 methods, which tell 界面 when this object is flagged as the last one to show or hide.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorControler : MonoBehaviour
{
    public enum 动画状态
    {
        静止状态,
        进场状态,
        普通状态,
        选中状态,
        出场状态
    }

    [HideInInspector]
    public Animator 动画;
    /// <summary>
    /// Delays are in seconds; any value below zero makes the matching play method return at once.
    /// </summary>
    public float 进场动画延时 = 0f;
    public float 普通动画延时 = 1f;
    public float 出场动画延时 = -1f;
    public float 选中动画时长 = -1f;
    public bool 最后一个进场动画 = false;
    public bool 最后一个出场动画 = false;
    public BaseUI 界面;

    private Collider _collider;
    /// <summary>
    /// Last state written by 转换状态; OnPress and 动画延时中 read it.
    /// </summary>
    private 动画状态 当前状态;
    public Collider collider
    {
        get
        {
            if(_collider==null)
            {
                _collider = transform.GetComponent<Collider>();
            }
            return _collider;
        }
    }

    [HideInInspector]
    public bool 动画延时中
    {
        // True only while the object is active and enabled and the last state set is 进场状态.
        get { return gameObject.activeInHierarchy && this.enabled && 当前状态 == 动画状态.进场状态; }
    }
    public void 播放音效(string soundName)
    {
        int index = AudioPlayer.soundNames.IndexOf(soundName);
        if (index > -1)
        {
            AudioPlayer.instance.playSound(index);
        }
        else
        {
        }
    }
    public void 播放音乐(string musicName)
    {
        int index = AudioPlayer.soundNames.IndexOf(musicName);
        if (index > -1)
        {
            AudioPlayer.instance.playMusic(index);
        }
        else
        {
        }
    }
    /// <summary>
    /// Only the object flagged 最后一个进场动画 reports to 界面, so the UI gets a single end call.
    /// </summary>
    public void 所有进场动画播放完毕()
    {
        if (最后一个进场动画 && 界面 != null)
        {
            界面.ShowAnimationEnd();
        }
    }
    public void 所有出场动画播放完毕()
    {
        if (最后一个出场动画 && 界面 != null)
        {
            界面.HideAnimationEnd();
        }
    }
    public void 选中动画结束()
    {

    }
    public void 出场动画结束()
    {

    }
    public void 普通动画结束()
    {

    }
    public void 进场动画结束()
    {

    }
    // Use this for initialization
    void Start()
    {
        // 动画 is assigned here, so 转换状态 needs Start to have run first.
        动画 = this.GetComponent<Animator>();
    }

    public void Show()
    {
        if (this.enabled)
        {
            // Both are scheduled; with the default delays, 进场 is set after 0 seconds and 普通 after
            // 1 second.
            播放普通动画();
            播放进场动画();
        }
    }
    private void 转换状态(动画状态 状态)
    {
        // When inactive or disabled, both the Animator and 当前状态 stay unchanged.
        if (!gameObject.activeInHierarchy || !this.enabled)
            return;
        当前状态 = 状态;
        动画.SetInteger("State",(int) 状态);
    }
    public void 播放进场动画()
    {
        if (进场动画延时 < 0 || !gameObject.activeInHierarchy || !this.enabled)
            return;
        // The collider stays off during the entrance delay, so presses cannot reach the object
        // before its entrance begins.
        if(collider!=null)
            collider.enabled = false;

        StartCoroutine(DelayInvoke.start(() =>
        {
            转换状态(动画状态.进场状态);
            if (collider != null)
                collider.enabled = true;
        }, 进场动画延时));
    }

    public void 播放普通动画()
    {
        if (普通动画延时 < 0 || !gameObject.activeInHierarchy || !this.enabled)
            return;
        StartCoroutine(DelayInvoke.start(() =>
         {
             转换状态(动画状态.普通状态);
         }, 普通动画延时));
    }

    public void 播放选中动画()
    {
        // Example: with 选中动画时长 = 0.5, the state is 选中 at once and is set back to 普通 after 0.5
        // seconds.
        if (选中动画时长 < 0 || !gameObject.activeInHierarchy || !this.enabled)
            return;
        转换状态(动画状态.选中状态);
        StartCoroutine(DelayInvoke.start(() =>
        {
            转换状态(动画状态.普通状态);
        }, 选中动画时长));
    }

    public void 播放出场动画()
    {
        if (出场动画延时 < 0 || !gameObject.activeInHierarchy || !this.enabled)
            return;
        StartCoroutine(DelayInvoke.start(() =>
        {
            转换状态(动画状态.出场状态);
        }, 出场动画延时));
    }

    void OnPress(bool isOver)
    {
        // Only 普通状态 reacts, so repeated presses during 选中 or 进场 are ignored.
        if (this.enabled && 当前状态 == 动画状态.普通状态 && gameObject.activeInHierarchy)
        {
            播放选中动画();
        }
    }
}
