/*
 * Shows one floating damage number on a UI Text. PlayTween activates the object, places and
 * colours the number, pops its scale up from a small size while it drifts upward, and starts
 * CoroutineDisable. After the delay, CoroutineDisable hides the text and clears onActive. OnEnable
 * clears that flag and hides the text again each time the object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIDamageDigit : MonoBehaviour
{
    [HideInInspector]
    public bool    onActive = false;

    Text textDamage;

    Vector3 scaleTextDamage;
    Color   colorNormal;

    //----------------------------------------

    void Awake()
    {
        scaleTextDamage = gameObject.transform.localScale;
        textDamage = gameObject.GetComponent<Text>();
        textDamage.enabled = false;

        colorNormal = textDamage.color;
    }

    void OnEnable()
    {
        textDamage.enabled = false;
        onActive = false;
    }

    public void PlayTween(int inDamage, Vector3 contactPoint, float inTime, bool isCritical = false)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        onActive = true;
        textDamage.enabled = true;

        textDamage.text = inDamage.ToString();

        transform.position = contactPoint;

        textDamage.color = isCritical ? new Color(1, 0.25f, 0) : colorNormal;
        // The target scale must be set before ScaleFrom, because ScaleFrom jumps to 0.1 times the
        // base scale and then animates back to this value: 2.5 times the base for a critical hit,
        // 1.5 times otherwise.
        transform.localScale = scaleTextDamage * (isCritical ? 2.5f : 1.5f);

        Hashtable itweenHash = LsUtiliTween.AddHash_scale(null, scaleTextDamage * 0.1f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, inTime);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.ScaleFrom(gameObject, itweenHash);

        itweenHash = LsUtiliTween.AddHash_amount(null, Vector3.up * 0.5f);
        itweenHash = LsUtiliTween.AddHash_time(itweenHash, inTime);
        itweenHash = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutCubic);
        iTween.MoveBy(gameObject, itweenHash);

        // A critical number lingers longer. With inTime 1.0 it hides after 1.5 s, one half second
        // after its tweens end, while a normal number hides at 1.0 s.
        StartCoroutine("CoroutineDisable", inTime * (isCritical ? 1.5f : 1.0f));
    }

    IEnumerator CoroutineDisable(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);

        textDamage.enabled = false;
        onActive = false;
    }
}
