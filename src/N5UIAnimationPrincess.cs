/*
 * Shows a princess figure that flies across the screen, either for a spell cast or for the ending
 * sequence, in response to LsEventListener events that reach the methods sharing the event names.
 * Start records the starting transform, hides every child renderer, turns the Animator off, and
 * caches the skinned mesh material and the tear emitters. A spell event activates the object and
 * runs CoroutineSpellStart. That coroutine flies the figure in and out around a thunder animation,
 * broadcasts the skill, effect and end events in order, and then hides and deactivates itself. The
 * ending event runs CoroutineEnding, which swaps in the crying texture. That look stays until the
 * ending-ended event restores the normal look and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class N5UIAnimationPrincess : MonoBehaviour
{
    public Animator         animControl;
    /// <summary>
    /// Any array assigned in the Inspector is replaced in Start by the renderers found under this
    /// object, and those renderers are all that gets shown and hidden afterwards.
    /// </summary>
    public Renderer[]       arrayRenderer       = null;
    public Texture          textureNormal;
    public Texture          textureEnding;
    public GameObject       tearRoot;

    Vector3           initPosition;
    /// <summary>
    /// This is the scale the figure grows from (to 1.75 times) and shrinks back to in both
    /// sequences, and the scale restored when the ending is over.
    /// </summary>
    Vector3           initLocalScale;
    Material          materialPrincess;
    ParticleEmitter[] arrayEmitterTear;

    //---------------------------------------------

    void Awake()
    {
        LsEventListener.AddListener(N5EventMessage.EVENT_UI_PRINCESS_SPELL, this);
        LsEventListener.AddListener(N5EventMessage.EVENT_UI_PRINCESS_ANIMATION, this);
        LsEventListener.AddListener(N5EventMessage.EVENT_UI_PRINCESS_ENDING, this);
        LsEventListener.AddListener(N5EventMessage.EVENT_UI_ENDING_EVENT_ENDED, this);
    }

    void Start()
    {
        initPosition = transform.position;
        initLocalScale = transform.localScale;

        // GetComponentsInChildren without arguments skips inactive children, so only renderers
        // active at Start are toggled later.
        arrayRenderer = gameObject.GetComponentsInChildren<Renderer>();
        
        foreach(Renderer aRenderer in arrayRenderer)
        {
            aRenderer.enabled = false;
        }

        animControl.enabled = false;

        SkinnedMeshRenderer meshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        if (meshRenderer)
        {
            materialPrincess = meshRenderer.material;
        }

        // The emitters are gathered before tearRoot is deactivated, because the default
        // GetComponentsInChildren call would not find them on an inactive hierarchy.
        arrayEmitterTear = tearRoot.GetComponentsInChildren<ParticleEmitter>();
        tearRoot.SetActive(false);            
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    //-------------------

    void EVENT_UI_PRINCESS_ANIMATION(System.String inTrigger)
    {
        animControl.SetTrigger(inTrigger);
    }

    void EVENT_UI_PRINCESS_SPELL(N5Spell.Type inSpell)
    {
        gameObject.SetActive(true);

        StartCoroutine("CoroutineSpellStart", inSpell);
    }

    void EVENT_UI_PRINCESS_ENDING()
    {
        gameObject.SetActive(true);

        StartCoroutine("CoroutineEnding");
    }

    void EVENT_UI_ENDING_EVENT_ENDED()
    {
        // Puts the figure back in its hidden resting state, with scale, Animator, renderers,
        // texture and tears all reset, so the next spell or ending starts from the same look.
        transform.localScale = initLocalScale;
        animControl.enabled = false;

        foreach(Renderer aRenderer in arrayRenderer)
        {
            aRenderer.enabled = false;
        }

        materialPrincess.mainTexture = textureNormal;
        tearRoot.SetActive(false);

        gameObject.SetActive(false);
    }

    //-------------------

    IEnumerator CoroutineSpellStart(N5Spell.Type inSpell)
    {
        // Waiting one frame lets Start run after the first activation. Start disables the Animator
        // and the renderers and records initLocalScale, and if it ran after the lines below it
        // would undo them.
        yield return null;

        LsEventListener.Broadcast(N5EventMessage.EVENT_PRINCESS_SKILL, true, inSpell);

        if(inSpell == N5Spell.Type.METHO)
        {
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("level"));
        }

        animControl.enabled = true;

        foreach(Renderer aRenderer in arrayRenderer)
        {
            aRenderer.enabled = true;
        }

        LsEventListener.Broadcast(N5EventMessage.EVENT_PLAY_SOUND_FX, SOUND_FX.SPELL_START);

        // The three positions use x offsets of minus half a screen width, plus half a width, and
        // one and a half widths, all at a third of the height. With a width of 1080 these are
        // -540, 540 and 1620, so the figure enters from one side, stops, and leaves past the other
        // side.
        Vector3 startPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(-Screen.width / 2.0f, Screen.height / 3.0f, 0));

        transform.position = startPos;

        Vector3 targetPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width / 2.0f, Screen.height / 3.0f, 0));

        Hashtable itweenHash = LsUtiliTween.AddHash_position(null, targetPos);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.MoveTo(gameObject, itweenHash);

        itweenHash = LsUtiliTween.AddHash_scale(null, initLocalScale * 1.75f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(gameObject, itweenHash);

        // Timeline: the fly-in and growth take 0.5 s and the thunder trigger fires at 1.0 s. After
        // another 1.0 s the 0.5 s exit starts, the spell effect follows 0.2 s into the exit, and
        // the figure hides 3.25 s after that.
        yield return new WaitForSeconds(1.0f);

        animControl.SetTrigger("Spell_Thunder");

        yield return new WaitForSeconds(1.0f);

        Vector3 endPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 1.5f, Screen.height / 3.0f, 0));

        itweenHash = LsUtiliTween.AddHash_position(null, endPos);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.MoveTo(gameObject, itweenHash);

        itweenHash = LsUtiliTween.AddHash_scale(null, initLocalScale);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.5f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(gameObject, itweenHash);

        yield return new WaitForSeconds(0.2f);

        LsEventListener.Broadcast(N5EventMessage.EVENT_SPELL_EFFECT, inSpell);

        yield return new WaitForSeconds(3.25f);
        
        animControl.enabled = false;

        foreach(Renderer aRenderer in arrayRenderer)
        {
            aRenderer.enabled = false;
        }

        Camera.main.cullingMask = Camera.main.cullingMask | (1 << LayerMask.NameToLayer("level"));

        // The end broadcast is sent before the skill-false broadcast, which mirrors the skill-true
        // broadcast made at the start.
        LsEventListener.Broadcast(N5EventMessage.EVENT_SPELL_END, inSpell);

        LsEventListener.Broadcast(N5EventMessage.EVENT_PRINCESS_SKILL, false, inSpell);

        gameObject.SetActive(false);
    }

    IEnumerator CoroutineEnding()
    {
        animControl.enabled = true;

        foreach(Renderer aRenderer in arrayRenderer)
        {
            aRenderer.enabled = true;
        }

        Vector3 startPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(-Screen.width / 2.0f, Screen.height / 3.0f, 0));

        transform.position = startPos;

        Vector3 targetPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width / 2.0f, Screen.height / 3.0f, 0));
        // Moves the stop point 3 units farther from the camera along the camera-to-point line, so
        // the ending pose sits deeper than the spell pose.
        targetPos -= (Camera.main.transform.position - targetPos).normalized * 3.0f;

        Hashtable itweenHash = LsUtiliTween.AddHash_position(null, targetPos);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.75f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.MoveTo(gameObject, itweenHash);

        itweenHash = LsUtiliTween.AddHash_scale(null, initLocalScale * 1.75f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 0.9f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(gameObject, itweenHash);

        yield return new WaitForSeconds(0.5f);

        animControl.SetTrigger("gameover");

        yield return new WaitForSeconds(0.75f);
        
        materialPrincess.mainTexture = textureEnding;
        // The tear emitters are cleared right after tearRoot turns on, so only particles emitted
        // from this point on are shown.
        tearRoot.SetActive(true);

        foreach(ParticleEmitter aEmitter in arrayEmitterTear)
        {
            aEmitter.ClearParticles();
        }

        yield return new WaitForSeconds(1.5f);

        // The figure flies out over 1.0 s but stays active and visible. Only the ending-ended
        // event hides it and resets the texture and scale.
        Vector3 endPos = LsUtil.CameraRayIntersectFromScreen(Camera.main, N5GameMaster.Static.canvasRoot, new Vector3(Screen.width * 1.5f, Screen.height / 3.0f, 0));

        itweenHash = LsUtiliTween.AddHash_position(null, endPos);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 1.0f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.MoveTo(gameObject, itweenHash);

        itweenHash = LsUtiliTween.AddHash_scale(null, initLocalScale);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, 1.0f);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleTo(gameObject, itweenHash);
    }
}
